/*
 * Runs a forwarding relay with a four-pane log window. A server built from the XML configuration
 * accepts input clients, and each client gets its own protocol plugin instance. What a plugin
 * produces is sent through a pool of outgoing sockets to the forward targets from the
 * configuration, while plugin responses go back through the server to the client they came from.
 * Load wires the socket pool events, loads plugins from the Protocols folder, then reads settings
 * and starts the server; log text from every event is buffered per pane and flushed by a
 * one-second timer, and raw input bytes go to per-client files rotated by size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using PosNetTransport;
using DRAREREX.Misc;
using DRAREREX.Serialization;
using ForwardContracts;
using DRAREREX.Framework.Utility.Logging;

namespace MixForward
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Win32 SendMessage, used by ScrollToBottom to send a scroll message to a text box handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Both names start from the executable path; the client name gets a port type and client
        /// id appended by GetFullLogGUID to form each client's input log file name.
        /// </summary>
        private static String LOGGER_WINDOWS_NAME = Application.ExecutablePath;
        private static String LOGGER_CLIENT_NAME = Application.ExecutablePath + ".Client";

        /// <summary>
        /// Set true only at the end of a successful loadSettings; IsConfigured requires it, so no
        /// plugin is created for a client before settings are read and startServer has returned.
        /// </summary>
        private bool m_bLoadSettings;

        /// <summary>
        /// Separates a real close (Close menu, tray exit, session end) from the window close
        /// button, which FormClosing turns into hiding.
        /// </summary>
        private bool _reallyClose = false;
        /// <summary>
        /// Last non-minimized state, restored on tray double-click because minimizing hides the
        /// form.
        /// </summary>
        private FormWindowState _lastWindowState;

        //! Window log
        private Log4NetRollingFile m_loggerWindows = new Log4NetRollingFile(LOGGER_WINDOWS_NAME);

        //! Protocol loggers
        private Dictionary<string, FileStream> m_dicClientLoggers = new Dictionary<string, FileStream>();

        /// <summary>
        /// Created in startServer; stays null if settings fail before that, which FormClosing
        /// checks before calling Stop.
        /// </summary>
        private IServer _server;
        /// <summary>
        /// Byte size at which a client's input log is rotated; it stays 0 until loadSettings sets
        /// it.
        /// </summary>
        private int _maxLogSize = 0;

        /// <summary>
        /// Passed by ref to ServerFactory.CreateServer, which may change it; its final value
        /// becomes part of every client log file name.
        /// </summary>
        private string _portType = "TCP";

        private String m_ProtocolName;
        /// <summary>
        /// One plugin instance per input client id; every access in this class happens under a
        /// Monitor lock on this dictionary itself.
        /// </summary>
        private Dictionary<string, IPosPlugin2> m_dicPluginClient = new Dictionary<string, IPosPlugin2>();

        /// <summary>
        /// Pane keys: LD gets startup, plugin and file messages, LU input server events, RU sent
        /// data and processing errors, RD outgoing socket events and plugin errors.
        /// </summary>
        public enum LogWindow { LU = 1, LD, RU, RD};
        /// <summary>
        /// Pending text per pane, appended by addLogText and emptied by the timer after it is
        /// copied into the box.
        /// </summary>
        private Dictionary<LogWindow, StringBuilder> _outputText = new Dictionary<LogWindow, StringBuilder>();
        private Dictionary<LogWindow, TextBox> _textBoxes = new Dictionary<LogWindow, TextBox>();
        /// <summary>
        /// Reverse of m_dicPluginClient, so onResponse can find which input client a plugin belongs
        /// to; both maps are updated together.
        /// </summary>
        private Dictionary<IPosPlugin2, string> _clientId = new Dictionary<IPosPlugin2, string>();

        /// <summary>
        /// Configuration path is the executable path plus ".xml", so the file sits beside the
        /// program.
        /// </summary>
        private string m_sCfg = Application.ExecutablePath + ".xml";
        ClientSocketPool m_Clients = new ClientSocketPool();

        /// <summary>
        /// When a pane holds more than this many lines, the next flush clears it before appending,
        /// so the box restarts with only the newest batch.
        /// </summary>
        private const int MAX_TEXT_LINES = 1500;
        /// <summary>
        /// Any exception from the loader check yields false instead of escaping into tryAddClient
        /// and the server event handlers that reach it.
        /// </summary>
        public bool IsConfigured {
            get { 
                try { 
                    return m_bLoadSettings && PluginLoader.Instance.IsLoadedPlugin(m_ProtocolName); 
                } 
                catch (Exception) { 
                    return false; 
                } 
            
            }
        }

        public MainForm()
        {
            // prepareLog maps the text boxes that InitializeComponent creates, so it must run
            // after it.
            InitializeComponent();
            prepareLog();
        }

        private void prepareLog()
        {
            _textBoxes[LogWindow.LD] = leftdownText;
            _textBoxes[LogWindow.LU] = leftupText;
            _textBoxes[LogWindow.RD] = rightdownText;
            _textBoxes[LogWindow.RU] = rightupText;

            // One buffer for each mapped pane, so addLogText and the timer find a buffer for all
            // four keys.
            foreach (LogWindow item in _textBoxes.Keys)
            {
                _outputText[item] = new StringBuilder();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Socket pool handlers are attached before loadSettings adds the forward targets to
            // the pool.
            m_Clients.OnBeginConnect += OnRemoteClientBeginConnect;
            m_Clients.OnConnected += OnRemoteClientConnected;
            m_Clients.OnDisconnected += OnRemoteClientDisconnected;
            m_Clients.OnSendError += OnRemoteClientSendError;
            m_Clients.OnConnectError += OnRemoteClientConnectError;
            m_Clients.OnTrySend += onTrySend;

            // Plugins load first so loadSettings can report whether the configured protocol
            // exists; loadSettings catches its own errors, so these handlers mostly see failures
            // from findAndCheckPlugins, and ArgumentNullException must precede ArgumentException
            // because it derives from it.
            try
            {
                findAndCheckPlugins();
                loadSettings();
            }
            catch (DirectoryNotFoundException ex)
            {
                writeLog(LogWindow.LD, ex.Message);
            }
            catch (ArgumentNullException ex)
            {
                writeLog(LogWindow.LD, String.Format("Programming ERROR:{0}", ex.Message));
            }
            catch (ArgumentException ex)
            {
                writeLog(LogWindow.LD, String.Format("Error setup loggin module:{0}", ex.Message));
            }
            catch (Exception ex)
            {
                writeLog(LogWindow.LD, String.Format("Error load protocols:{0}", ex.Message));
            }

            // The tray "exit" item reuses the Close menu handler, so it sets _reallyClose and
            // truly closes; giving the menu the components container disposes it with the form.
            ContextMenuStrip trayMenu = new ContextMenuStrip(components);
            trayMenu.Items.Add("exit", null, this.closeToolStripMenuItem_Click);
            notifyIcon1.ContextMenuStrip = trayMenu;
        }

        /// <summary>
        /// Device ids already reported by onTrySend, used as a set so each id is logged only once.
        /// </summary>
        private Dictionary<string, string> __senders = new Dictionary<string,string>();
        
        //! Find all plugins
        private void findAndCheckPlugins()
        {
            try
            {
                // Handlers are attached before LoadPlugins so completion and error events raised
                // while loading reach this form; the catch rethrows so MainForm_Load reports the
                // failure.
                PluginLoader.Instance.OnLoadEnd += OnLoadModuleEnd;
                PluginLoader.Instance.OnLoadError += OnLoadModuleError;

                string strProtocols = Path.Combine(Application.StartupPath, "Protocols");
                PluginLoader.Instance.LoadPlugins(strProtocols);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// config.InputPortType seeds _portType, which the factory may replace; handlers are
        /// attached before Start so the first clients' events are handled.
        /// </summary>
        private void startServer(MixForwardConfig config)
        {
            _portType = config.InputPortType;
            _server = ServerFactory.CreateServer(config, ref _portType);
            _server.OnClientConnected += onClientConnected;
            _server.OnClientDisconnected += onClientDisconnected;
            _server.OnDataReceived += onDataReceived;
            _server.OnError += onError;

            bool bStarted = _server.Start();
            // The Start result is only logged, e.g. "<server>: start listeninig...Failed";
            // loadSettings still sets m_bLoadSettings afterwards.
            string m = String.Format("{0}: start listeninig...{1}", _server.ToString(), (bStarted)? "OK" : "Failed");
            writeLog(LogWindow.LD, m);
        }

        //! Load configuration file
        private void loadSettings()
        {
            try
            {
                // Cleared first so a failure at any later step leaves IsConfigured false.
                m_bLoadSettings = false;

                XmlFileSerializer<MixForwardConfig> xmlConfig = new XmlFileSerializer<MixForwardConfig>(m_sCfg);
                MixForwardConfig config = xmlConfig.Deserialize();
                // A null result is turned into an exception, caught below and shown in the LD pane
                // with the file path.
                if (config == null)
                {
                    throw new Exception(m_sCfg + Environment.NewLine + "Cannot load configuration file!");
                }
                
                m_ProtocolName = config.ProtocolName;

                // An unknown protocol is only logged: loading continues and the server starts, but
                // IsConfigured stays false, so no plugin is ever created for a client.
                if (PluginLoader.Instance.IsLoadedPlugin(m_ProtocolName))
                {
                    writeLog(LogWindow.LD, String.Format("Using protocol : <{0}>", m_ProtocolName));
                }
                else
                {
                    writeLog(LogWindow.LD, String.Format("Plugin with protocol <{0}> not found!", m_ProtocolName));
                }

                // The same size limit governs the window log file and the rotation in logInput.
                _maxLogSize = config.LogFileMaxSize;
                m_loggerWindows.LogFileName = LOGGER_WINDOWS_NAME;
                m_loggerWindows.MaxFileSize = _maxLogSize;
                m_loggerWindows.WriteInfo();

                if (config.Forwards != null)
                {
                    // Each forward registers its id with a target address; Send later picks the
                    // target by the Key a plugin puts in DataReadyEventArgs.
                    foreach (Forward forward in config.Forwards)
                    {
                        writeLog(LogWindow.LD, String.Format("Forward from terminal {0} to {1}:{2}", forward.Id, forward.Ip, forward.Port));
                        m_Clients.Add(forward.Id, forward.Ip, forward.Port);
                    }
                }

                m_Clients.PingTime = config.PingTime;
                writeLog(LogWindow.LD, String.Format("PingTime {0} second(s)", m_Clients.PingTime));

                // The server starts last, and the flag is set only after startServer returns
                // without throwing.
                startServer(config);
                m_bLoadSettings = true;
            }
            catch (Exception ex)
            {
                // The message goes to an attached debugger's output and to the LD pane.
                System.Diagnostics.Debugger.Log(0, "1", ex.Message);
                writeLog(LogWindow.LD, ex.Message);
            }
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag must be set before Close, otherwise FormClosing cancels and hides.
            _reallyClose = true;
            Close();
        }

        private void writeLog(LogWindow param, string message)
        {
            // Every event handler logs through here; the append itself is passed to
            // CSU.BeginInvoke with addLogText as the callback.
            CSU.BeginInvoke(null, addLogText, param, message);
        }

        /// <summary>
        /// Prefixes the current time, e.g. "[&lt;now&gt;] Using protocol : &lt;X&gt;"; a key
        /// without a buffer is skipped for the panes but still written to the window log file.
        /// </summary>
        private void addLogText(LogWindow param, string message){
            
            StringBuilder line;
            _outputText.TryGetValue(param, out line);
            if (line != null) {
                line.AppendLine("[" + DateTime.Now + "] " + message);
            }
            m_loggerWindows.Info(message);
        }

        //! Plugin loaded
        private void OnLoadModuleEnd(int nModuleLoaded)
        {
            // The status bar shows the module count; a plugin with no file info is listed as
            // "unknown".
            toolStatusLoadModule.Text = nModuleLoaded.ToString();
            writeLog(LogWindow.LD, "Supported protocols: ");
            foreach (string m in PluginLoader.Instance.GetLoadedPluginsTypes())
            {
                FileInfo file = PluginLoader.Instance.GetPluginFileInfo(m);
                String pluginFile = (file == null) ? "unknown" : file.Name;
                
                writeLog(LogWindow.LD, String.Format("    <{0}>({1})", m, pluginFile));
            }
        }

        //! Plugin load error
        private void OnLoadModuleError(String szErrorModule)
        {
            writeLog(LogWindow.LD, String.Format("{0} is not plugin.", szErrorModule));
        }

        private string GetFullLogGUID(string logGuid)
        {
            return String.Format("{0}.{1}.{2}", LOGGER_CLIENT_NAME, _portType, logGuid.Replace(':', '_').Replace('/', '_').Replace('\\', '_'));
        }

        /// <summary>
        /// Moves &lt;logger&gt;.LOG to &lt;logger&gt;.LOG.BAK, deleting any earlier backup first
        /// because File.Move fails when the target exists; errors are only logged, so rotation
        /// still goes on to CreateStream.
        /// </summary>
        private void CreateBackUp(string szLogger)
        {
            try
            {
                string szLogFileName = String.Format("{0}.LOG", szLogger);
                if (File.Exists(szLogFileName))
                {
                    string szBackUpFileName = String.Format("{0}.BAK", szLogFileName);
                    File.Delete(szBackUpFileName);
                    File.Move(szLogFileName, szBackUpFileName);
                }
            }
            catch (Exception ex)
            {
                writeLog(LogWindow.LD, ex.Message);
            }
        }

        /// <summary>
        /// Opens or creates the file and seeks to its end so writes append across restarts; on
        /// failure it logs and returns null, which callers store as is.
        /// </summary>
        private FileStream CreateStream(string szLogger)
        {
            string szLogFileName = String.Format("{0}.LOG", szLogger);
            try
            {
                FileStream fs = new FileStream(szLogFileName, FileMode.OpenOrCreate, FileAccess.Write);
                fs.Position = fs.Length;
                return fs;
            }
            catch (Exception ex)
            {
                writeLog(LogWindow.LD, ex.Message);
            }
            return null;
        }

        //! Create server log by logGUID
        private string CreateServerLog(string logGuid)
        {
            // The lock makes check-and-create atomic; an existing entry is reused, including a
            // null one from a failed open, which is not retried here.
            lock (m_dicClientLoggers)
            {
                string szLogger = GetFullLogGUID(logGuid);
                if (!m_dicClientLoggers.ContainsKey(szLogger))
                {
                    m_dicClientLoggers[szLogger] = CreateStream(szLogger);
                }
                return szLogger;
            }
        }

        //! Remove server log by logGUID
        private void RemoveServerLog(string logGuid)
        {
            // Closes the stream if one was opened and drops the entry, so a reconnect of the same
            // id starts a new stream.
            lock(m_dicClientLoggers) 
            {
                string szLogger = GetFullLogGUID(logGuid);
                if(m_dicClientLoggers.ContainsKey(szLogger))
                {
                    if (m_dicClientLoggers[szLogger] != null)
                    {
                        m_dicClientLoggers[szLogger].Close();
                    }
                    m_dicClientLoggers.Remove(szLogger);
                }
            }
        }

        /// <summary>
        /// Senders that are not IServer are ignored; the plugin and the log file are set up as soon
        /// as a client connects.
        /// </summary>
        private void onClientConnected(object sender, ServerEventArgs e)
        {
            IServer server = sender as IServer;
            if (server != null)
            {
                writeLog(LogWindow.LU, String.Format("{0}: Connected client at {1}", server.Name, e.ClientName));
                tryAddClient(e.ClientId);
                CreateServerLog(e.ClientId);
            }
        }

        private void onClientDisconnected(object sender, ServerEventArgs e)
        {
            IServer server = sender as IServer;
            if (server != null)
            {
                writeLog(LogWindow.LU, String.Format("{0}: Disconnected client from {1}", server.Name, e.ClientName));
                IPosPlugin2 plugin;
                bool lockTaken = false;

                try
                {
                    // Monitor.Enter with lockTaken and the finally block release the lock only if
                    // it was actually taken.
                    Monitor.Enter(m_dicPluginClient, ref lockTaken);

                    if (m_dicPluginClient.TryGetValue(e.ClientId, out plugin))
                    {
                        // Unsubscribing stops the dropped plugin from calling back into this form;
                        // both maps lose the entry under the same lock.
                        plugin.OnPosError -= onPosError;
                        plugin.OnDataReady -= onDataReady;
                        plugin.OnResponse -= onResponse;
                        m_dicPluginClient.Remove(e.ClientId);
                        _clientId.Remove(plugin);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_dicPluginClient);
                    }
                }

                RemoveServerLog(e.ClientId);
            }
        }

        private void onDataReceived(object sender, ServerDataEventArgs e)
        {
            IServer server = sender as IServer;
            if (server != null)
            {
                // tryAddClient returns true only when it has just created a plugin for this id,
                // for example when none existed at connect time, so this message appears once per
                // plugin.
                if (tryAddClient(e.ClientId))
                {
                    writeLog(LogWindow.LU, String.Format("{0}: Received first data from client at {1}", server.Name, e.ClientName));
                }

                processData(e);
            }
        }

        /// <summary>
        /// Server errors go to the LU pane.
        /// </summary>
        private void onError(object sender, ContainingEventArgs<Exception> e)
        {
            writeLog(LogWindow.LU, e.Data.Message);
        }

        public void OnRemoteClientSendError(string str)
        {
            writeLog(LogWindow.RD, str);
        }

        public void OnRemoteClientConnectError(System.Net.Sockets.Socket soc, string ip, int port, Exception e)
        {
        }

        void OnRemoteClientBeginConnect(System.Net.Sockets.Socket soc, string ip, int port)
        {
        }

        /// <summary>
        /// Outgoing connection changes are shown in the RD pane.
        /// </summary>
        void OnRemoteClientConnected(System.Net.Sockets.Socket soc, string ip, int port)
        {
            string m = String.Format("Client connected to {0}:{1}", ip, port);
            writeLog(LogWindow.RD, m);
        }

        void OnRemoteClientDisconnected(System.Net.Sockets.Socket soc, string ip, int port, Exception e)
        {
            string m = String.Format("Client disconnected from {0}:{1}", ip, port);
            writeLog(LogWindow.RD, m);
        }

        /// <summary>
        /// Show alone would leave a minimized form minimized, so the saved state is restored too.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {

            this.Show();
            this.WindowState = _lastWindowState;
        }

        /// <summary>
        /// The state is saved only when not minimized, so a tray restore never returns to
        /// Minimized; minimizing hides the form to the tray.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                _lastWindowState = WindowState;
            }

            if (WindowState == FormWindowState.Minimized)
            {
                this.Hide();
            }
        }

        protected override void WndProc(ref Message m)
        {
            //When the system wants to shutdown: 
            if (m.Msg == WM_QUERYENDSESSION)
            {
                _reallyClose = true;
                // Marks the close as real so FormClosing does not cancel it by hiding the window
                // during session end; the non-zero result lets the session end.
                Close();
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Win32 message id of WM_QUERYENDSESSION, checked in WndProc.
        /// </summary>
        private static int WM_QUERYENDSESSION = 0x11;

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close that is not real is cancelled and the form hidden, keeping the relay running
            // in the tray.
            if (!_reallyClose)
            {
                this.Hide();
                e.Cancel = true;
                return;
            }
            // The tray icon goes before the real close: under Mono a tray icon left for its
            // finalizer ends the process with an error.
            notifyIcon1.Visible = false;
            // The outgoing pool closes before the input server stops; _server is null if settings
            // failed to load.
            m_Clients.Close();
            if (_server != null)
            {
                _server.Stop();
            }
        }

        /// <summary>
        /// Only the text boxes are emptied; text still pending in the buffers appears on the next
        /// timer tick.
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            leftupText.Text = String.Empty;
            rightdownText.Text = String.Empty;
            rightupText.Text = String.Empty;
        }

        /// <summary>
        /// Returns true only when it created and registered a plugin; false when one already
        /// exists, the form is not configured, or no plugin could be obtained. Holding the lock
        /// across creation means a connect and first data for the same id produce one plugin.
        /// </summary>
        private bool tryAddClient(string key)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_dicPluginClient, ref lockTaken);

                if (!m_dicPluginClient.ContainsKey(key) && IsConfigured)
                {
                    IPosPlugin2 plugin = null;

                    // A PluginServer makes its own plugin; otherwise the loader's translator is
                    // used, and an object that implements only IPosPlugin is wrapped in
                    // PosPluginWrapper.
                    PluginServer pluginServer = _server as PluginServer;
                    if (pluginServer != null)
                    {
                        plugin = pluginServer.CreatePlugin();
                    }
                    else
                    {
                        object obj = PluginLoader.Instance.GetPosTranslator(m_ProtocolName);
                        plugin = obj as IPosPlugin2;

                        if (plugin == null && obj is IPosPlugin)
                        {
                            plugin = new PosPluginWrapper(obj as IPosPlugin);
                        }
                    }

                    if (plugin != null)
                    {
                        // Events are subscribed before registering; onClientDisconnected removes
                        // these same subscriptions.
                        plugin.OnPosError += onPosError;
                        plugin.OnDataReady += onDataReady;
                        plugin.OnResponse += onResponse;

                        m_dicPluginClient[key] = plugin;
                        _clientId[plugin] = key;
                        return true;
                    }
                    else
                    {
                        System.Diagnostics.Trace.TraceError("No plugin loaded. Key: {0}", key);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_dicPluginClient);
                }
            }

            return false;
        }

        /// <summary>
        /// Raw bytes are logged before the plugin sees them, even when no plugin exists; the plugin
        /// runs under the dictionary lock so a disconnect cannot remove it mid-call, which also
        /// serializes processing across all clients.
        /// </summary>
        private void processData(ServerDataEventArgs data)
        {
            //Log input data
            logInput(data.Data, data.ClientId);

            IPosPlugin2 plugin;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(m_dicPluginClient, ref lockTaken);

                try
                {
                    if (m_dicPluginClient.TryGetValue(data.ClientId, out plugin))
                    {
                        plugin.ProcessData(data.Data, data.Info);
                    }
                }
                catch (Exception e)
                {
                    // The failing input is shown decoded with Encoding.Default.
                    string err = String.Format("Some error: {0}{1}Error on input data: {2}", e.Message, Environment.NewLine, Encoding.Default.GetString(data.Data));
                    writeLog(LogWindow.RU, err);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_dicPluginClient);
                }
            }
        }

        private void onPosError(object sender, PosErrorEventArgs args)
        {
            // Argument order gives the message, a line break, then the exception source.
            string line = string.Format("Exception(error) message: {1}{0}Exception source: {2}", Environment.NewLine, args.Data.Message, args.Data.Source);
            writeLog(LogWindow.RD, line);
        }

        /// <summary>
        /// After each write, if the stream position reaches _maxLogSize the file is rotated. E.g.
        /// with 1048576 and a write ending at 1048600, the file becomes .LOG.BAK and a fresh .LOG
        /// opens; with 0, every write rotates. A null stream throws, and the catch logs it in LD.
        /// </summary>
        private void logInput(byte[] buffer, string logGUID)
        {
            try
            {
                string szLogger = CreateServerLog(logGUID);
                lock (m_dicClientLoggers)
                {
                    m_dicClientLoggers[szLogger].Write(buffer, 0, buffer.Length);
                    if (m_dicClientLoggers[szLogger].Position >= _maxLogSize)
                    {
                        m_dicClientLoggers[szLogger].Close();
                        m_dicClientLoggers[szLogger] = null;
                        CreateBackUp(szLogger);
                        m_dicClientLoggers[szLogger] = CreateStream(szLogger);
                    }
                }
            }
            catch (Exception ex)
            {
                writeLog(LogWindow.LD, ex.Message);
            }
        }

        /// <summary>
        /// Saves the XML indented and sends it with a leading line break as UTF-8 bytes.
        /// </summary>
        void sendXmlToClient(string clientId, XmlDocument xml)
        {
            if (xml != null)
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        xw.Formatting = Formatting.Indented;
                        xml.Save(xw);
                        // A StringWriter always reports UTF-16, so the saved declaration says
                        // utf-16; the replace makes it declare utf-8 instead, as it is sent.
                        sendStringToClient(clientId, Environment.NewLine + sw.ToString().Replace("utf-16", "utf-8"), Encoding.UTF8);
                    }
                }
            }
        }

        /// <summary>
        /// Without an explicit encoding the text goes out as Encoding.Default bytes; an empty id or
        /// empty data is logged instead of sent.
        /// </summary>
        void sendStringToClient(string clientId, string data, Encoding encoding = null)
        {
            if (!String.IsNullOrEmpty(clientId) && !String.IsNullOrEmpty(data))
            {
                writeLog(LogWindow.RU, String.Format("Send XML to device <{0}> {1}{2}", clientId, Environment.NewLine, data));
                m_Clients.Send(clientId, (encoding ?? Encoding.Default).GetBytes(data));
            }
            else
            {
                writeLog(LogWindow.RU, "No data received from plugin");
            }
        }

        /// <summary>
        /// Only null data is refused, so an empty array is still sent; the log line omits the
        /// content.
        /// </summary>
        private void sendBinaryToClient(string clientId, byte[] data)
        {
            if (!String.IsNullOrEmpty(clientId) && data != null)
            {
                writeLog(LogWindow.RU, String.Format("Send binary data to device <{0}> {1}", clientId, Environment.NewLine));
                m_Clients.Send(clientId, data);
            }
            else
            {
                writeLog(LogWindow.RU, "No data received from plugin");
            }
        }

        /// <summary>
        /// Only the first available form is sent: XML, then Text, then Buffer; if all three are
        /// empty nothing is sent or logged.
        /// </summary>
        private void onDataReady(object sender, DataReadyEventArgs e)
        {
            if (e.XML != null)
            {
                sendXmlToClient(e.Key, e.XML);
            }
            else if(!String.IsNullOrEmpty(e.Text))
            {
                sendStringToClient(e.Key, e.Text);
            }
            else if (e.Buffer != null)
            {
                sendBinaryToClient(e.Key, e.Buffer);
            }
        }

        /// <summary>
        /// Responses go back to the input client through the server, unlike onDataReady, which
        /// sends to forward targets; a plugin not found in _clientId is ignored.
        /// </summary>
        private void onResponse(object sender, ResponseEventArgs e)
        {
            IPosPlugin2 plugin = sender as IPosPlugin2;
            if (plugin != null)
            {
                string clientId;
                if (_clientId.TryGetValue(plugin, out clientId))
                {
                    _server.Send(clientId, e.Data);
                }
            }
        }

        //! Trying to send data
        private void onTrySend(string id)
        {
            // Logs a device id the first time the pool reports it.
            if (!__senders.ContainsKey(id))
            {
                __senders[id] = id;
                writeLog(LogWindow.LD, String.Format("Found DeviceID {0}", id));
            }
        }

        /// <summary>
        /// Sends the Win32 vertical scroll message to the box so the newly appended text is in
        /// view.
        /// </summary>
        public static void ScrollToBottom(TextBox textBox)
        {
            const int WM_VSCROLL = 0x0115;
            const int SB_PAGEBOTTOM = 7;
            SendMessage(textBox.Handle, WM_VSCROLL, (IntPtr)SB_PAGEBOTTOM, IntPtr.Zero);
        }

        /// <summary>
        /// Runs every 1000 ms. For each pane with pending text it clears a box over MAX_TEXT_LINES,
        /// appends the buffer, empties it and scrolls down. E.g. a box with 1600 lines and 3
        /// pending lines ends up showing just those 3.
        /// </summary>
        private void outputTextTimer_Tick(object sender, EventArgs e)
        {
            foreach (KeyValuePair<LogWindow,TextBox> kv in _textBoxes) {
                 TextBox textBox = kv.Value;
                 if (textBox != null) {
                    StringBuilder line;
                    _outputText.TryGetValue(kv.Key, out line);
                    if (line != null) {
                        if (line.Length > 0) {
                            textBox.SuspendLayout();

                            if (textBox.Lines.Length > MAX_TEXT_LINES) {
                                textBox.Clear();
                            }

                            textBox.AppendText(line.ToString());

                            line.Clear();                         

                            MainForm.ScrollToBottom(textBox);
                           
                            textBox.ResumeLayout();
                        }
                    }
                 }
            };


        }
 
    }
}
