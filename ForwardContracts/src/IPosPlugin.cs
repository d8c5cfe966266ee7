/*
 * Translate returns pairs through out_Val and reports its outcome as IReturnType.
 */
using System.Collections.Generic;

namespace ForwardContracts
{
	public interface IPosPlugin : IBasePosPlugin
	{
		IReturnType Translate(object in_Val, ref List<KeyValuePair<string, object>> out_Val);
	}
}
