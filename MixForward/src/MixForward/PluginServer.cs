using System;
using System.Threading;
using DRAREREX.Misc;
using ForwardContracts;

namespace MixForward
{
    /// <summary>
    /// Input from an autonomous plugin (named by ProtocolName) that reaches its POS itself: it
    /// is set up with the PluginSettings element and started in the server's own thread. The
    /// plugin is the only client (its name is the id): it connects when the plugin reports its
    /// POS connected, and its data comes through the wrapper CreatePlugin returns.
    /// </summary>
    class PluginServer : IServer, IErrorReporter
    {
        #region IServer Members

        public event EventHandler<ServerEventArgs> OnClientConnected;

        public event EventHandler<ServerEventArgs> OnClientDisconnected;

        /// <summary>
        /// The plugin's data comes through its own events, never through this one.
        /// </summary>
        public event EventHandler<ServerDataEventArgs> OnDataReceived
        {
            add { }
            remove { }
        }

        public event ContainingEventHandler<Exception> OnError;

        /// <summary>
        /// Wait before Start is called again when the plugin asked for a reconnection.
        /// </summary>
        private const int RECONNECT_TIMEOUT = 5000;

        MixForwardConfig _config;
        IAutonomousPosPlugin _plugin;
        AutonomousPluginWrapper _wrapper;
        Thread _starter;
        ManualResetEvent _stop = new ManualResetEvent(false);
        volatile bool _connected;

        public PluginServer(MixForwardConfig config)
        {
            _config = config.CheckNull();
        }

        public string Name
        {
            get { return string.Format("'PLUGIN' server of {0}", _config.ProtocolName); }
        }

        public bool Start()
        {
            try
            {
                _plugin = PluginLoader.Instance.GetPosTranslator(_config.ProtocolName) as IAutonomousPosPlugin;
                if (_plugin == null)
                {
                    throw new InvalidOperationException(string.Format("<{0}> is not an autonomous plugin", _config.ProtocolName));
                }
                _plugin.OnConnected += onPluginConnected;
                _plugin.OnDisconnected += onPluginDisconnected;
                _plugin.OnPosError += onPluginError;
                _plugin.Setup((_config.PluginSettings == null) ? null : _config.PluginSettings.OuterXml);
            }
            catch (Exception ex)
            {
                onError(ex);
                return false;
            }

            _stop.Reset();
            _starter = new Thread(startLoop) { IsBackground = true, Name = Name };
            _starter.Start();
            return true;
        }

        public void Stop()
        {
            _stop.Set();
            if (_starter != null)
            {
                _starter.Join(RECONNECT_TIMEOUT);
                _starter = null;
            }
            if (_plugin != null)
            {
                try
                {
                    _plugin.Stop();
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
            }
        }

        /// <summary>
        /// The plugin takes no replies.
        /// </summary>
        public bool Send(string clientId, byte[] data)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// The running plugin, as the IPosPlugin2 whose events carry its data; one wrapper serves
        /// every reconnection.
        /// </summary>
        public IPosPlugin2 CreatePlugin()
        {
            if (_wrapper == null && _plugin != null)
            {
                _wrapper = new AutonomousPluginWrapper(_plugin);
            }
            return _wrapper;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Stop();
            if (_plugin != null)
            {
                _plugin.Dispose();
                _plugin = null;
            }
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        void startLoop()
        {
            do
            {
                try
                {
                    // False means the plugin needs a reconnection: Start is called again.
                    if (_plugin.Start())
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
            }
            while (!_stop.WaitOne(RECONNECT_TIMEOUT));
        }

        void onPluginConnected(object sender, EventArgs e)
        {
            _connected = true;
            string clientId = _config.ProtocolName;
            CSU.Call<ServerEventArgs>(this, OnClientConnected, new ServerEventArgs(clientId, clientId));
        }

        void onPluginDisconnected(object sender, EventArgs e)
        {
            _connected = false;
            string clientId = _config.ProtocolName;
            CSU.Call<ServerEventArgs>(this, OnClientDisconnected, new ServerEventArgs(clientId, clientId));
        }

        /// <summary>
        /// While connected, the plugin's errors reach the form through the wrapper.
        /// </summary>
        void onPluginError(object sender, PosErrorEventArgs e)
        {
            if (!_connected)
            {
                onError(e.Data);
            }
        }

        void onError(Exception ex)
        {
            CSU.Call<Exception>(this, OnError, ex);
        }
    }
}
