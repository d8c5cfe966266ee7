/*
 * Members common to every plugin contract: type, description and error reporting.
 */
using System;

namespace ForwardContracts
{
	public interface IBasePosPlugin
	{
		string GetPluginType();
		string GetFullDescription();
		event EventHandler<PosErrorEventArgs> OnPosError;
	}
}
