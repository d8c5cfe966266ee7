using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Threading;
using DRAREREX.Misc;
using ForwardContracts;

namespace MixForward
{
    /// <summary>
    /// Input from message queues: each queue of the settings is a client (its path is the id),
    /// read in its own thread; every message body goes to the plugin in one call, with the
    /// queue's Terminal. DeleteMessages receives (removes) the messages, otherwise they are only
    /// peeked and each is handed on once while it stays in the queue. Without NoTimeFilter,
    /// messages sent before the server started are skipped. A queue that fails is opened again
    /// after ReconnectTimeout milliseconds.
    /// </summary>
    class MSMQServer : IServer, IErrorReporter
    {
        #region IServer Members

        public event EventHandler<ServerEventArgs> OnClientConnected;

        public event EventHandler<ServerEventArgs> OnClientDisconnected;

        public event EventHandler<ServerDataEventArgs> OnDataReceived;

        public event ContainingEventHandler<Exception> OnError;

        private static readonly TimeSpan READ_TIMEOUT = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan FORGET_AFTER = TimeSpan.FromMinutes(1);

        MSMQSettings _settings;
        List<Thread> _readers = new List<Thread>();
        ManualResetEvent _stop = new ManualResetEvent(false);
        DateTime _startTime;

        public MSMQServer(MSMQSettings settings)
        {
            _settings = settings.CheckNull();
        }

        public string Name
        {
            get { return string.Format("'MSMQ' server of {0} queue(s)", (_settings.Queues == null) ? 0 : _settings.Queues.Length); }
        }

        public bool Start()
        {
            if (_settings.Queues == null || _settings.Queues.Length == 0)
            {
                return false;
            }

            _stop.Reset();
            // Sent times carry whole seconds.
            DateTime now = DateTime.Now;
            _startTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            foreach (MSMQQueue queue in _settings.Queues)
            {
                Thread reader = new Thread(readLoop) { IsBackground = true, Name = queue.Path };
                _readers.Add(reader);
                reader.Start(queue);
            }
            return true;
        }

        public void Stop()
        {
            _stop.Set();
            foreach (Thread reader in _readers)
            {
                reader.Join((int)READ_TIMEOUT.TotalMilliseconds * 4);
            }
            _readers.Clear();
        }

        /// <summary>
        /// Queues take no replies.
        /// </summary>
        public bool Send(string clientId, byte[] data)
        {
            return false;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Stop();
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        void readLoop(object state)
        {
            MSMQQueue queue = (MSMQQueue)state;
            Dictionary<string, DateTime> seen = new Dictionary<string, DateTime>();
            do
            {
                bool connected = false;
                try
                {
                    using (MessageQueue messageQueue = new MessageQueue(queue.Path))
                    {
                        messageQueue.MessageReadPropertyFilter.SetAll();
                        // Fails here when the queue cannot be reached; an empty one times out.
                        try
                        {
                            messageQueue.Peek(READ_TIMEOUT);
                        }
                        catch (MessageQueueException ex)
                        {
                            if (!isTimeout(ex))
                            {
                                throw;
                            }
                        }
                        connected = true;
                        CSU.Call<ServerEventArgs>(this, OnClientConnected, new ServerEventArgs(queue.Path, queue.Path));

                        while (!_stop.WaitOne(0))
                        {
                            if (_settings.DeleteMessages)
                            {
                                receive(messageQueue, queue);
                            }
                            else
                            {
                                peek(messageQueue, queue, seen);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    onError(ex);
                }

                if (connected)
                {
                    CSU.Call<ServerEventArgs>(this, OnClientDisconnected, new ServerEventArgs(queue.Path, queue.Path));
                }
            }
            while (!_stop.WaitOne(_settings.ReconnectTimeout));
        }

        void receive(MessageQueue messageQueue, MSMQQueue queue)
        {
            Message message;
            try
            {
                message = messageQueue.Receive(READ_TIMEOUT);
            }
            catch (MessageQueueException ex)
            {
                if (isTimeout(ex))
                {
                    return;
                }
                throw;
            }
            handOn(message, queue);
        }

        /// <summary>
        /// Walks the queue without removing anything; seen keeps when each message was last
        /// found, and a message is handed on only the first time. A walk may miss messages that
        /// the previous one has not yet given back, so an id is forgotten only after it has been
        /// missing for FORGET_AFTER.
        /// </summary>
        void peek(MessageQueue messageQueue, MSMQQueue queue, Dictionary<string, DateTime> seen)
        {
            DateTime now = DateTime.Now;
            MessageEnumerator enumerator = messageQueue.GetMessageEnumerator();
            try
            {
                while (enumerator.MoveNext(TimeSpan.Zero))
                {
                    Message message = enumerator.Current;
                    if (!seen.ContainsKey(message.Id))
                    {
                        handOn(message, queue);
                    }
                    seen[message.Id] = now;
                }
            }
            catch (MessageQueueException ex)
            {
                if (!isTimeout(ex))
                {
                    throw;
                }
            }
            finally
            {
                enumerator.Close();
            }

            foreach (string id in seen.Where(pair => now - pair.Value > FORGET_AFTER).Select(pair => pair.Key).ToList())
            {
                seen.Remove(id);
            }
            _stop.WaitOne(READ_TIMEOUT);
        }

        void handOn(Message message, MSMQQueue queue)
        {
            if (!_settings.NoTimeFilter && message.SentTime < _startTime)
            {
                return;
            }

            try
            {
                byte[] data;
                using (MemoryStream mem = new MemoryStream())
                {
                    // A received body may be positioned at its end.
                    message.BodyStream.Seek(0, SeekOrigin.Begin);
                    message.BodyStream.CopyTo(mem);
                    data = mem.ToArray();
                }
                CSU.Call<ServerDataEventArgs>(this, OnDataReceived, new ServerDataEventArgs(queue.Path, queue.Path, data, new PluginAdditionalInfo() { Terminal = queue.Terminal }));
            }
            catch (Exception ex) { onError(ex); }
        }

        static bool isTimeout(Exception ex)
        {
            // Mono's queues answer an empty receive with Generic instead of IOTimeout.
            MessageQueueException mqe = ex as MessageQueueException;
            return mqe != null && (mqe.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout
                || mqe.MessageQueueErrorCode == MessageQueueErrorCode.Generic);
        }

        void onError(Exception ex)
        {
            CSU.Call<Exception>(this, OnError, ex);
        }
    }
}
