/*
 * Adapts an IAutonomousPosPlugin to the IPosPlugin2 interface. The wrapped plugin's error and data
 * events are re-raised through this wrapper's own events, and type and description queries are
 * passed straight to it. Data handed in through ProcessData is not processed; it is reported as an
 * error instead.
 */
using System;
using ForwardContracts;
using DRAREREX.Misc;

namespace MixForward
{
    class AutonomousPluginWrapper : IPosPlugin2
    {
        private IAutonomousPosPlugin _plugin;

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        /// <summary>
        /// The accessors discard every handler, so subscribers to OnResponse never receive
        /// anything.
        /// </summary>
        public event EventHandler<ResponseEventArgs> OnResponse
        {
            add { }
            remove { }
        }

        public event EventHandler<PosErrorEventArgs> OnPosError;


        public AutonomousPluginWrapper(IAutonomousPosPlugin plugin)
        {
            _plugin = plugin.CheckNull();

            _plugin.OnPosError += this.onPosError;
            _plugin.OnDataReady += this.onDataReady;
        }

        #region IPosPlugin Members

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            // The wrapper reports the unsupported call through its own OnPosError event rather
            // than throwing it to the caller.
            onPosError(this, new PosErrorEventArgs(new NotImplementedException("ProcessData")));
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

        private void onDataReady(object sender, DataReadyEventArgs e)
        {
            CSU.Call(this, OnDataReady, e);
        }
    }
}
