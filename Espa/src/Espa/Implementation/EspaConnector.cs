/*
 * Links a transport connector to the ESPA parser. The transport's started and stopped events
 * create and dispose a ParserStreamInternal, and received byte arrays are pushed into it. Each
 * parsed command calls Respond with this connector, which calls back into QueryStartPool,
 * QueryStopPool, ObtainEspaData and SendEspaCommand. MasterStation marks an open transmission:
 * StartTransmission sets it and QueryStopPool clears it. Data is accepted only while it is set,
 * and is then raised through OnData. Replies are written with the transport's Put.
 */
using System;
using AlertNursesContract;
using System.Diagnostics;
using DRAREREX.Misc;
using Espa.Interface;
using Espa.Data;
using QUT.Gppg;
using Espa.Grammar;
using QUT.GPGen.Parser;

namespace Espa.Implementation
{
    /// <summary>
    /// This object provide the network layer for Espa communication  
    /// </summary>
    internal class EspaConnector : IEspaConnector, IDisposable
    {
        /// <summary>
        /// Raised with each EspaData accepted by ObtainEspaData during an open transmission.
        /// </summary>
        public event ContainingEventHandler<IEspaCommand> OnData;

        public event ContainingEventHandler<Exception> OnError;

        /// <summary>
        /// This station's own address, compared with the master and slave addresses of each poll.
        /// </summary>
        private string _station;

        private string _controlStation;
        /// <summary>
        /// Non-empty only while a transmission is open.
        /// </summary>
        private string MasterStation { get; set; }

        private IAlertNursesConnector _connector;

        private ParserStreamInternal _parserStream;


        #region Public Methods

        public EspaConnector(IAlertNursesConnector connector, string controlStation, string station)
        {
            _station = station;
            _controlStation = controlStation;
            _connector = connector;

            _connector.OnStarted += new EventHandler(_connector_OnStarted);
            _connector.OnStopped += new EventHandler(_connector_OnStopped);
            _connector.OnDataReceived += new ContainingEventHandler<Object>(_connector_OnDataReceived);

            // Covers a transport that is already connected, because otherwise start runs only from
            // OnStarted.
            if (_connector.IsConnected) start();
        }

        void _connector_OnStopped(object sender, EventArgs e)
        {
            stop();
        }

        void _connector_OnStarted(object sender, EventArgs e)
        {
            start();
        }
        void _connector_OnDataReceived(object sender, ContainingEventArgs<object> e)
        {
            process(e.Data as byte[]);
        }
        #endregion

        /// <summary>
        /// Replies with a busy NAK if a transmission is already open. It replies with ACK, and
        /// records the master, only when the poll came from the control station. For example,
        /// control "1" with master "1" gives ACK; master "2" gives EOT.
        /// </summary>
        private IEspaCommand StartTransmission(string masterStation)
        {
            if (!String.IsNullOrEmpty(MasterStation)) return new NakEspaCommand(NakEspaCommand.NakPrefix.Busy);
            if (masterStation == _controlStation)
            {
                // Start transmission
                Trace.WriteLine(String.Format("Start transmission: {0}", masterStation));
                MasterStation = masterStation;
                return new AckEspaCommand();
            }
            return new EOTEspaCommand();
        }


        private void start()
        {
            // Tears down any previous parser first, so repeated starts never leave a second parse
            // thread running.
            stop();
            // Create espa stream processor
            _parserStream = new ParserStreamInternal();
            _parserStream.OnData += OnProcessedData;

            SendEspaCommand(new EOTEspaCommand());
        }
        /// <summary>
        /// Stops this instance.
        /// </summary>
        private void stop()
        {
            if (_parserStream != null)
            {
                // Unsubscribes before disposing, so this connector is not called back by a stream
                // that is shutting down.
                _parserStream.OnData -= OnProcessedData;
                _parserStream.Dispose();
                _parserStream = null;
            }
        }

        private void process(byte[] values)
        {
            if (values != null && values.Length > 0)
            {
                if (_parserStream != null)
                {
                    _parserStream.Push(values);
                }
            }
        }

        private void OnProcessedData(object sender, ContainingEventArgs<IEspaCommand> args)
        {
            if (args != null && args.Data != null) args.Data.Respond(this);
        }
        private bool stringsEqual(string s1, string s2)
        {
            // Unlike ==, two nulls are not equal, so a missing address never matches.
            return s1 != null && s2 != null && s1 == s2;
        }
        private bool isMaster(ENQEspaCommand enqEspaCommand)
        {
            return enqEspaCommand != null && stringsEqual(enqEspaCommand.MasterStation, _station);
        }
        private bool isSlave(ENQEspaCommand enqEspaCommand)
        {
            return enqEspaCommand != null && stringsEqual(enqEspaCommand.MasterStation, _controlStation)
                && stringsEqual(enqEspaCommand.SlaveStation, _station);
        }

        #region IEspaConnector Members

        public IEspaCommand QueryStartPool(ENQEspaCommand enqEspaCommand)
        {
            // The master address is read before Clear is called, and then handed to
            // StartTransmission.
            if (isMaster(enqEspaCommand) || isSlave(enqEspaCommand))
            {
                string master = enqEspaCommand.MasterStation;
                enqEspaCommand.Clear();
                return StartTransmission(master);
            }
            // Only the control station's address alone can begin a selection; the addresses of any
            // other poll not meant for this station are cleared, so they are not carried into the next.
            if (enqEspaCommand != null && (enqEspaCommand.SlaveStation != null || !stringsEqual(enqEspaCommand.MasterStation, _controlStation)))
                enqEspaCommand.Clear();
            return null;
        }

        public void QueryStopPool()
        {
            if (!String.IsNullOrEmpty(MasterStation))
            {
                // Stop transmission
                Trace.WriteLine("Stop transmission.");
                MasterStation = null;
            }
        }

        public void SendEspaCommand(IEspaCommand command)
        {
                // A null command, or a connector already released by Dispose, sends nothing.
                if (_connector != null && command != null) _connector.Put(command.GetData());
        }

        /// <summary>
        /// Returns null for null data. Without an open transmission it answers with an
        /// invalid-message NAK and raises nothing; otherwise it raises OnData and acknowledges.
        /// </summary>
        public IEspaCommand ObtainEspaData(EspaData data) 
        {
            if (data != null)
            {
                if (String.IsNullOrEmpty(MasterStation))
                    return new NakEspaCommand(NakEspaCommand.NakPrefix.InvalidMessage);
                CSU.Call<IEspaCommand>(this, OnData, data);
                return new AckEspaCommand();
            }
            return null; 
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (_connector != null)
            {
                // Removing a newly built delegate works because delegates with the same target and
                // method compare equal.
                _connector.OnStarted -= new EventHandler(_connector_OnStarted);
                _connector.OnStopped -= new EventHandler(_connector_OnStopped);
                _connector.OnDataReceived -= new ContainingEventHandler<object>(_connector_OnDataReceived);
                _connector = null;
            }
            // Runs after the transport is released, so a late event cannot restart the parser.
            stop();
        }

        #endregion
    }
}
