/*
 * Turns one raw POS message into an encrypted event for the host. The bytes are read as UTF-16
 * text holding an MsmqMsg, whose GetXml result is parsed again as a StorePoint_PositiveEvent; a
 * terminal supplied by the host overwrites the terminal on every event header before the event is
 * encrypted with the configured password. The result goes out through OnDataReady tagged with the
 * first header's terminal, and each failure, thrown or a null result, goes through OnPosError
 * instead.
 */
using System;
using System.Configuration;
using System.Text;
using ForwardContracts;
using RetalixPlugin;
using DRAREREX.Serialization;
using DRAREREX.Misc;
using System.Security.Cryptography;

namespace RetalixMSMQPlugin
{
    public class Plugin : IPosPlugin2
    {
        // Read from RetalixMSMQPlugin.dll.config beside this assembly.
        private readonly string DRAREREX_PASSWORD = ConfigurationManager.OpenExeConfiguration(typeof(Plugin).Assembly.Location).AppSettings.Settings["Password"].Value;

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            try
            {
                // Encoding.Unicode is UTF-16 little-endian, so the incoming bytes are decoded only
                // in that encoding.
                var msmqMsg = new XmlStringSerializer<MsmqMsg>(Encoding.Unicode.GetString(data)).Deserialize();
                if (msmqMsg == null)
                    throw new Exception("MsmqMsg not created!");
                string eventXml = msmqMsg.GetXml();

                StorePoint_PositiveEvent retalixEvent = new XmlStringSerializer<StorePoint_PositiveEvent>(eventXml).Deserialize();
                if (retalixEvent == null)
                    throw new Exception("StorePoint_PositiveEvent not created!");
                if (info != null && !string.IsNullOrEmpty(info.Terminal))
                    foreach (EventHeader header in retalixEvent.EventHeaderCollection)
                        header.Terminal = info.Terminal;

                var doc = retalixEvent.Crypt(DRAREREX_PASSWORD);
                if (doc != null)
                {
                    CSU.Call(this, OnDataReady, new DataReadyEventArgs(retalixEvent.EventHeaderCollection[0].Terminal, doc));
                    return;
                }
                // Reached only when Crypt returns null; the reported message includes the event
                // XML.
                onError(new Exception("Incorrect data: " + eventXml));
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }

        public event System.EventHandler<DataReadyEventArgs> OnDataReady;

        #region Notusedoverdefault

        public event System.EventHandler<ResponseEventArgs> OnResponse
        {
            // Handlers added here are discarded, so this plugin never raises OnResponse.
            add { }
            remove { }
        }
        #endregion Notusedoverdefault

        public string GetPluginType()
        {
            return "RetalixMSMQ";
        }


        public string GetFullDescription()
        {
            return "Implementation of the Retalix protocol for MSMQ";
        }

        public event System.EventHandler<PosErrorEventArgs> OnPosError;
        
        private void onError(Exception ex)
        {
            CSU.Call(this, OnPosError, new PosErrorEventArgs(ex));
        }

    }


}
