/*
 * ProcessData takes raw bytes plus sender address and terminal; the plugin reports back through
 * OnDataReady and OnResponse events.
 */
using System;
using System.Net;

namespace ForwardContracts
{
	public class PluginAdditionalInfo
	{
		public IPAddress Address;
		public string Terminal;
	}
	
	public interface IPosPlugin2 : IBasePosPlugin
	{
		void ProcessData(byte[] data, PluginAdditionalInfo info);
		event EventHandler<DataReadyEventArgs> OnDataReady;
		event EventHandler<ResponseEventArgs> OnResponse;
	}
}
