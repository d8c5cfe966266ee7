using System;
using System.Collections.Generic;
using System.Xml;
using ForwardContracts;
using DRAREREX.Misc;

namespace MixForward
{
    /// <summary>
    /// Runs an old IPosPlugin as an IPosPlugin2: each Translate result pair is raised through
    /// OnDataReady, a non-zero result code through OnPosError.
    /// </summary>
    class PosPluginWrapper : IPosPlugin2
    {
        private IPosPlugin _plugin;

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        /// <summary>
        /// IPosPlugin has no way to reply to the terminal, so this event never fires.
        /// </summary>
        public event EventHandler<ResponseEventArgs> OnResponse
        {
            add { }
            remove { }
        }

        public event EventHandler<PosErrorEventArgs> OnPosError;

        public PosPluginWrapper(IPosPlugin plugin)
        {
            _plugin = plugin.CheckNull();
            _plugin.OnPosError += this.onPosError;
        }

        #region IPosPlugin2 Members

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            // Some plugins add to the list, others replace it.
            List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
            IReturnType ret = _plugin.Translate(data, ref result);

            // Records are passed on whatever the result code: a plugin may return good records
            // together with an error for an unreadable part.
            if (result != null)
            {
                foreach (KeyValuePair<string, object> pair in result)
                {
                    DataReadyEventArgs args = null;
                    if (pair.Value is XmlDocument)
                    {
                        args = new DataReadyEventArgs(pair.Key, (XmlDocument)pair.Value);
                    }
                    else if (pair.Value is string)
                    {
                        args = new DataReadyEventArgs(pair.Key, (string)pair.Value);
                    }
                    else if (pair.Value is byte[])
                    {
                        args = new DataReadyEventArgs(pair.Key, (byte[])pair.Value);
                    }

                    if (args != null)
                    {
                        CSU.Call(this, OnDataReady, args);
                    }
                }
            }

            if (ret != null && ret.Result() != 0)
            {
                onPosError(this, new PosErrorEventArgs(new Exception(String.Format("{0} ({1})", ret.GetMessageError(), ret.Result()))));
            }
        }

        #endregion

        #region IBasePosPlugin Members

        public string GetPluginType()
        {
            return _plugin.GetPluginType();
        }

        public string GetFullDescription()
        {
            return _plugin.GetFullDescription();
        }

        #endregion

        private void onPosError(object sender, PosErrorEventArgs e)
        {
            CSU.Call(this, OnPosError, e);
        }
    }
}
