/*
 * Outcome of IPosPlugin.Translate: a numeric result plus error text and error objects.
 */
namespace ForwardContracts
{
	public interface IReturnType
	{
		long Result();
		string GetMessageError();
		object GetErrorForPos();
		object GetErrorData();
	}
}
