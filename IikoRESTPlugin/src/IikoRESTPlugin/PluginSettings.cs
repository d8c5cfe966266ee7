/*
 * Settings read from XML: service address, credentials and poll delay in milliseconds.
 */
using DRAREREX.Misc;
using DRAREREX.Serialization;

namespace IikoRESTPlugin
{
	public class PluginSettings
	{
		public string BaseURL;
		public string Login;
		public string Password;
		public int RequestInterval;
	}
}
