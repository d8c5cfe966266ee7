/*
 * The window builds its controls in code and registers itself and a file writer as listeners of
 * Logger. On load it opens a CoreLink to CoreObjectPort, parses each text received into a Msg and
 * passes it to ProcessCoreMessage, which calls the abstract hooks of the derived form. Clients are
 * kept in a dictionary keyed by id, and every access locks it. Log lines from any thread are
 * queued and moved, with the latest core state, into the controls by a 200 ms WinForms timer on
 * the UI thread. On close the link is disposed, each remaining client goes to OnDeleteClient and
 * both listeners are removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DRAREREX.Clients.Interface;
using DRAREREX.Framework.Utility.Logging;
using DRAREREX.Logger;
using DRAREREX.Misc;
using IidkStandIn;

namespace DRAREREX.GUI
{
    /// <summary>
    /// Main window of a program driven by the core: connects to the core on CoreObjectPort, keeps
    /// one client per core object (by id), hands SETUP / DELETE / other messages to the derived
    /// form, sends its messages back and shows the log.
    /// </summary>
    public abstract class BaseMainForm : Form, IITVClientDomen, ILoggerEvents
    {
        /// <summary>
        /// Actions are compared with ==, so the match is exact and case-sensitive.
        /// </summary>
        private const string MSG_SETUP = "SETUP";
        private const string MSG_DELETE = "DELETE";

        protected NotifyIcon notifyIcon;

        private readonly TextBox _log;
        private readonly Button _aboutButton;
        private readonly ToolStripStatusLabel _status;
        private readonly Dictionary<string, IITVClient> _clients = new Dictionary<string, IITVClient>();
        private readonly FileLog _fileLog;
        /// <summary>
        /// Filled by ILoggerEvents.WriteLine from any thread and emptied only by showPending on the
        /// UI thread.
        /// </summary>
        private readonly ConcurrentQueue<string> _pending = new ConcurrentQueue<string>();
        private readonly Timer _logTimer;
        /// <summary>
        /// Written by onCoreState and read by showPending; it stays null until the first connect or
        /// disconnect.
        /// </summary>
        private volatile string _coreState;
        private CoreLink _link;

        protected BaseMainForm()
        {
            _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            _aboutButton = new Button { Text = "About", Dock = DockStyle.Right };
            // Shows the title with the entry assembly's version, or with an empty version when
            // there is no entry assembly.
            _aboutButton.Click += (s, e) => MessageBox.Show(this, string.Format("{0} {1}", Text, Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Version.ToString() : string.Empty), Text);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 28 };
            top.Controls.Add(_aboutButton);
            StatusStrip statusStrip = new StatusStrip();
            _status = new ToolStripStatusLabel(GuiRes.IntellectDisconnectedString);
            statusStrip.Items.Add(_status);
            Controls.Add(_log);
            Controls.Add(top);
            Controls.Add(statusStrip);
            ClientSize = new Size(640, 420);
            // Log lines and the core state come from any thread; the window takes them in here.
            _logTimer = new Timer { Interval = 200 };
            _logTimer.Tick += (s, e) => showPending();
            _logTimer.Start();

            notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Visible = true };
            notifyIcon.DoubleClick += (s, e) => { Show(); WindowState = FormWindowState.Normal; Activate(); };

            // GetType() is the runtime type, so the file is named after the derived program's
            // assembly.
            _fileLog = new FileLog(GetType().Assembly.GetName().Name);
            // From here on, every Logger.WriteLine line reaches the window queue and the file.
            DRAREREX.Logger.Logger.Instance.Add(this);
            DRAREREX.Logger.Logger.Instance.Add(_fileLog);
        }

        public bool HasAboutButton
        {
            get { return _aboutButton.Visible; }
            set { _aboutButton.Visible = value; }
        }

        /// <summary>
        /// The port of the core object this program serves.
        /// </summary>
        protected virtual int CoreObjectPort
        {
            // Derived forms override this; the base returns 0.
            get { return 0; }
        }

        /// <summary>
        /// Called only on SETUP for an id with no client. The result is stored under its own Id
        /// while later messages are looked up by SourceId, so the two must match.
        /// </summary>
        protected abstract IITVClient CreateClient(Msg msg);

        protected abstract void SetupClient(IITVClient client, Msg msg);

        protected abstract void OnDeleteClient(IITVClient client);

        protected abstract void OnProcessMessage(IITVClient client, Msg msg);

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Handlers are wired before Start, so no event raised during Start is missed.
            _link = new CoreLink();
            _link.Connected += () => onCoreState(GuiRes.IntellectConnectedString);
            _link.Disconnected += () => onCoreState(GuiRes.IntellectDisconnectedString);
            _link.MessageReceived += onCoreMessage;
            _link.Start(CoreObjectPort);
            WriteLine(string.Format("{0}: {1}:{2}", Text, _link.Host, _link.Port));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _logTimer.Dispose();
            if (_link != null)
                _link.Dispose();
            // the program's objects end as on DELETE
            foreach (IITVClient client in takeAll())
                OnDeleteClient(client);
            // The icon is hidden before disposal so it leaves the tray.
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
            DRAREREX.Logger.Logger.Instance.Remove(this);
            DRAREREX.Logger.Logger.Instance.Remove(_fileLog);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Writes a line to the window and to the log file.
        /// </summary>
        public void WriteLine(string text)
        {
            // The time stamp is added here, once, so the window and the file show the same local
            // HH:mm:ss.
            DRAREREX.Logger.Logger.Instance.WriteLine(string.Format("{0:HH:mm:ss} {1}", DateTime.Now, text));
        }

        public bool SendMsgToCore(Msg msg)
        {
            // False before OnLoad has created the link, or when Send fails; the failed message is
            // logged with its text.
            bool sent = _link != null && _link.Send(msg.ToString());
            if (!sent)
                WriteLine(string.Format("{0}: {1}", GuiRes.IntellectDisconnectedString, msg));
            return sent;
        }

        protected void UnknownEvent(Msg msg)
        {
            WriteLine(string.Format(GuiRes.UnknownEventString, msg.SourceType + " " + msg.SourceId, msg.Action));
        }

        /// <summary>
        /// SETUP creates the object's client when it is new and sets it up; DELETE removes it; any
        /// other message goes to the object's client, or is unknown when there is none.
        /// </summary>
        protected void ProcessCoreMessage(Msg msg)
        {
            // Looked up before the action is checked, so every branch works on the same lookup.
            IITVClient client = GetClient(msg.SourceId);
            if (msg.Action == MSG_SETUP)
            {
                // A repeated SETUP for an id that already has a client only calls SetupClient
                // again on the existing one.
                if (client == null)
                    client = AddClient(CreateClient(msg));
                SetupClient(client, msg);
            }
            else if (client == null)
                UnknownEvent(msg);
            else if (msg.Action == MSG_DELETE)
            {
                // Removed before the hook runs; unlike RemoveClient, this path never calls
                // Release.
                lock (_clients)
                    _clients.Remove(msg.SourceId);
                OnDeleteClient(client);
            }
            else
                OnProcessMessage(client, msg);
        }

        #region IITVClientDomen members

        public IITVClient AddClient(IITVClient client)
        {
            // The indexer replaces a client with the same Id without releasing the old one.
            lock (_clients)
                _clients[client.Id] = client;
            return client;
        }

        public IITVClient GetClient(string id)
        {
            IITVClient client;
            // An unknown id gives null; a null id makes Dictionary throw ArgumentNullException.
            lock (_clients)
                return _clients.TryGetValue(id, out client) ? client : null;
        }

        public void RemoveClient(string id)
        {
            // The lookup and the removal take the lock separately, and Release runs outside it.
            IITVClient client = GetClient(id);
            lock (_clients)
                _clients.Remove(id);
            if (client != null)
                client.Release();
        }

        public void RemoveAll()
        {
            foreach (IITVClient client in takeAll())
                client.Release();
        }

        public bool ContainsClient(string id)
        {
            lock (_clients)
                return _clients.ContainsKey(id);
        }

        #endregion

        /// <summary>
        /// Empties the set of clients and returns those it held.
        /// </summary>
        private List<IITVClient> takeAll()
        {
            lock (_clients)
            {
                // Copying and clearing under one lock means each client is returned to only one
                // caller.
                List<IITVClient> clients = new List<IITVClient>(_clients.Values);
                _clients.Clear();
                return clients;
            }
        }

        void ILoggerEvents.WriteLine(string message)
        {
            // Only enqueues, because callers may be on any thread and the controls belong to the
            // UI thread.
            _pending.Enqueue(message);
        }

        private void showPending()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            string message;
            while (_pending.TryDequeue(out message))
                text.Append(message.Replace("\r\n", "\n").Replace("\n", Environment.NewLine)).Append(Environment.NewLine);
            if (text.Length > 0)
                _log.AppendText(text.ToString());
            string state = _coreState;
            // The label is set only when the state has changed.
            if (state != null && _status.Text != state)
                _status.Text = state;
        }

        private void onCoreState(string state)
        {
            _coreState = state;
            WriteLine(state);
        }

        private void onCoreMessage(string text)
        {
            try
            {
                // Parse or hook failures are logged with the raw text and not passed back to the
                // link.
                ProcessCoreMessage(new Msg(text));
            }
            catch (Exception ex)
            {
                WriteLine(string.Format("{0}: {1}", text, ex));
            }
        }

        /// <summary>
        /// Hands the log lines to the rolling log file beside the program.
        /// </summary>
        private class FileLog : ILoggerEvents
        {
            private readonly Log4NetRollingFile _file;

            public FileLog(string name)
            {
                _file = new Log4NetRollingFile(name);
            }

            public void WriteLine(string message)
            {
                try
                {
                    _file.Info(message);
                }
                catch (Exception ex)
                {
                    // Errors go to Trace and not to Logger, which would hand the line back to this
                    // same writer.
                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", GuiRes.Log4NetExceptionString, ex.Message));
                }
            }
        }
    }
}
