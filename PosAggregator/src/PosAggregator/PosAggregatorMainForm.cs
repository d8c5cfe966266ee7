/*
 * Hosts the POS aggregation clients inside a BaseMainForm and connects them to the core over a
 * message protocol. The form overrides the base hooks for creating, setting up, messaging and
 * deleting clients. It turns each client's start, complete and fail events into NOTIFY_START,
 * NOTIFY_COMPLETE and NOTIFY_FAIL messages sent to the core. Incoming actions are looked up in a
 * static table, which holds only PULLDATA. The form also implements ILogWriter, so log text
 * written through WriteLog ends up in the form's own WriteLine output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PosAggregator.Properties;
using DRAREREX.Clients;
using DRAREREX.Clients.Interface;
using DRAREREX.GUI;
using DRAREREX.Misc;
using PosAggregator.Data;

namespace PosAggregator
{
    /// <summary>
    /// Provide capability of aggregation data from all POS
    /// </summary>
    public class PosAggregatorMainForm : BaseMainForm, ILogWriter
    {
        /// <summary>
        /// Used on load as the window title and the tray icon text, replacing the designer's
        /// "PosAggregator".
        /// </summary>
        private const string MODULE_NAME = "Pos Aggregator";

        private System.ComponentModel.IContainer components;

        public PosAggregatorMainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Load, after InitializeComponent has set the designer title, so the title set
        /// here is the one that stays; it also hides the About button.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Text = MODULE_NAME;
            notifyIcon.Text = MODULE_NAME;
            HasAboutButton = false;
        }

        protected override int CoreObjectPort
        {
            // Returned to the base form as the port for the core connection.
            get { return Constants.CONNECTION_PORT; }
        }

        protected override IITVClient CreateClient(Msg msg)
        {
            // Identity comes from the message's SourceType and SourceId plus its "name" and
            // "__slave_id" parameters; the form itself, an ILogWriter, is passed as the last
            // argument.
            PosAggregatorClient client = new PosAggregatorClient(msg.SourceType, 
                msg.SourceId, msg.GetParam("name"),
                msg.GetParam("__slave_id"), this);
            // Each handler captures the client, so every notification carries that client's Type
            // and Id; the start notice sends the server's Slave under the lowercase key "server".
            client.TaskStarted += (sender, e) =>
                                      {
                    this.WriteLine("START");
                    Msg m = new Msg(client.Type,client.Id, "NOTIFY_START");

                    m.SetParam("server", e.Server.Slave);
                    SendMsgToCore(m);
                };
            client.TaskComplete += (sender, e) =>
                                       {
               // Log text only: null counts are printed as 0 through GetValueOrDefault, so a null
               // DetailCount shows "DetailCount =0".
               string format = @"COMPLETE
                        Server         ={0}
                        Source         ={1}
                        User           ={2}
                        Message        ={3}
                        StartTime      ={4}
                        FinishTime     ={5}
                        LastTime       ={6}
                        DetailCount    ={7}
                        EventCount     ={8}
                        MasterCount    ={9}
                        StatusLogCount ={10}
                        RestoreFromFail={11}";
				   string text = string.Format(format, 
                        e.Result.Server, 
                        e.Result.Source, 
                        e.Result.User, 
                        e.Result.Message, 
                        e.Result.StartTime, 
                        e.Result.FinishTime, 
                        e.Result.LastTime, 
                        e.Result.DetailCount.GetValueOrDefault(), 
                        e.Result.EventCount.GetValueOrDefault(), 
                        e.Result.MasterCount.GetValueOrDefault(), 
                        e.Result.StatusLogCount.GetValueOrDefault(), 
                        e.RestoreFromFail);
				   this.WriteLine(text);


                    // The core message carries the fields under capitalised keys, with the Slave
                    // and the result's Server as separate entries.
                    Msg m = new Msg(client.Type, client.Id, "NOTIFY_COMPLETE");

                    m.SetParam("Slave", e.Server.Slave);
                    m.SetParam("Server", e.Result.Server);
                    m.SetParam("Source", e.Result.Source);
                    m.SetParam("User", e.Result.User);
                    m.SetParam("Message", e.Result.Message);

                    
                    m.SetParam("StartTime", e.Result.StartTime);
                    m.SetParam("FinishTime", e.Result.FinishTime);
                    m.SetParam("LastTime", e.Result.LastTime);
                    // Unlike the log text, the nullable counts are passed as they are, so a count
                    // logged as 0 may reach the core as null.
                    m.SetParam("DetailCount", e.Result.DetailCount);
                    m.SetParam("EventCount", e.Result.EventCount);
                    m.SetParam("MasterCount", e.Result.MasterCount);
                    m.SetParam("StatusLogCount", e.Result.StatusLogCount);
                    m.SetParam("RestoreFromFail", e.RestoreFromFail);

                    SendMsgToCore(m);
                };
            // The failure text is both logged and sent under "status", together with the server's
            // Slave under "server".
            client.TaskFail += (sender, e) =>
                                   {
                    this.WriteLine(e.Message);
                    Msg m = new Msg(client.Type, client.Id, "NOTIFY_FAIL");
                    m.SetParam("status", e.Message);
                    m.SetParam("server", e.Server.Slave);
                    SendMsgToCore(m);
                };
            return client;
        }

        protected override void SetupClient(IITVClient client, Msg msg)
        {
            // A client of another type is only reported through onTypeError; no exception is
            // thrown.
            PosAggregatorClient source = client as PosAggregatorClient;

            if (source != null)
                source.Setup(msg);
            else
                onTypeError(client.GetType());
        }

        protected override void OnDeleteClient(IITVClient client)
        {
            PosAggregatorClient source = client as PosAggregatorClient;

            if (source != null)
            {
                // Delete is called before Dispose, while the client is still live.
                source.Delete();
                source.Dispose();
                source = null;
            }
            else
                onTypeError(client.GetType());
        }

        private void onTypeError(System.Type type)
        {
            string msg = string.Format("Unknown client type: {0}", type);
            WriteLine(msg);
        }

        protected override void OnProcessMessage(IITVClient client, Msg msg)
        {
            PosAggregatorClient source = client as PosAggregatorClient;

            if (source != null)
            {
                Action<PosAggregatorClient, Msg> action; 
                // Dispatch by msg.Action; an action with no table entry goes to UnknownEvent
                // instead of failing.
                if (MessageToAction.TryGetValue(msg.Action, out action))
                    action(source, msg);
                else
                    UnknownEvent(msg);
            }
            else
                onTypeError(client.GetType());
        }

        /// <summary>
        /// Static and shared by every form instance; a new command is supported by adding its
        /// action name and handler here.
        /// </summary>
        private static readonly Dictionary<string, Action<PosAggregatorClient, Msg>> MessageToAction
            = new Dictionary<string, Action<PosAggregatorClient, Msg>>
                  {
                        {"PULLDATA", (client, msg) => client.PullData(msg)}
                  };
            


        #region ILogWriter members

        /// <summary>
        /// Writes a log message.
        /// </summary>
        /// <param name="msg">A message to log.</param>
        public void WriteLog(string msg)
        {
            // Client log output goes through the same WriteLine the form uses for its own
            // messages.
            WriteLine(msg);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MainForm";
            this.Text = "PosAggregator";
            this.Load += new System.EventHandler(this.MainForm_Load);
        }
    }
}
