/*
 * Forwards incoming bytes unchanged: ProcessData raises OnDataReady with the data tagged by the
 * sender's address string.
 */
using System;
using ForwardCommon.StreamProcessor;
using ForwardContracts;

namespace BC4000Plugin
{
    public class BC4000Plugin : IPosPlugin2
    {
        public string GetPluginType()
        {
            return "BC4000Plugin";
        }

        public string GetFullDescription()
        {
            return "BC4000Plugin";
        }

        public event EventHandler<ForwardContracts.DataReadyEventArgs> OnDataReady;
        public event EventHandler<ForwardContracts.ResponseEventArgs> OnResponse;

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            // Data is dropped silently when no handler is subscribed or info is null, because the
            // address comes from info.
            if (OnDataReady != null && info != null)
            {
                OnDataReady(this, new DataReadyEventArgs(info.Address.ToString(), data));
            }
        }

        public event EventHandler<PosErrorEventArgs> OnPosError;
    }
}
