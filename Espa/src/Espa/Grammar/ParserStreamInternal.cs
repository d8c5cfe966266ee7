/*
 * Bytes pushed from another thread reach a parser that runs on a background worker, one byte at a
 * time. Push adds bytes to a queue. Peek blocks until the queue has data or an exit is requested.
 * Pop then removes the byte the scanner has used. The parser starts as soon as the object is
 * constructed, and each command it produces is raised through OnData. Dispose signals the exit,
 * waits for the parse loop to finish and then releases the wait handles, so Dispose must be the
 * last call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUT.GPGen.Parser;
using Espa.Grammar;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using Espa.Data;
using DRAREREX.Misc;

namespace Espa.Grammar
{
    internal interface IEspaStream
    {
        void Push(Array buffer);
        void Pop();
        byte Peek();
        bool IsClosed { get; }
    }
}

namespace Espa
{
    internal class ParserStreamInternal : IEspaStream, IDisposable
    {
        #region Private Members

        /// <summary>
        /// The exit event sits at index 0 because WaitAny reports the lowest signaled index, so a
        /// pending exit wins over queued data.
        /// </summary>
        WaitHandle[] _waitHandles;

        private ManualResetEvent _receiveEvent = new ManualResetEvent(false);
        private ManualResetEvent _exitEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set when Parse returns. Dispose waits on it before closing the events that the parse
        /// thread still uses.
        /// </summary>
        private AutoResetEvent _threadCompleteEvent = new AutoResetEvent(false);

        #endregion
        #region Constructor

        public ParserStreamInternal()
        {
            _waitHandles = new WaitHandle[2] { _exitEvent, _receiveEvent };
            _worker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            _worker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Parser parser = new Parser();
            parser.SetScanner(new EspaAbstractScanner(this));
            // Forwards to whoever subscribes to OnData, also after this thread has started.
            parser.OnData += (sender, e) => CSU.Call(sender, OnData, e.Data);
            try
            {
                parser.Parse();
            }
            finally
            {
                // Set in finally, so Dispose is released even if Parse throws.
                _threadCompleteEvent.Set();
            }
        }
        public event ContainingEventHandler<IEspaCommand> OnData;
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            // Waits only while the worker is running. A parse that has already ended gets no exit
            // signal and no wait.
            if (_worker.IsBusy)
            {
                _exitEvent.Set();
                _threadCompleteEvent.WaitOne();
            }
            _worker.Dispose();
            _receiveEvent.Close();
            _exitEvent.Close();
            _threadCompleteEvent.Close();
        }

        #endregion

        #region Private Members

        BackgroundWorker _worker = new BackgroundWorker();

        private Queue<byte> _values = new Queue<byte>();
        private Queue<byte> Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Keeps the receive event signaled exactly while the queue is non-empty. Callers hold the
        /// lock, so the event and the count cannot drift apart.
        /// </summary>
        private void bufferChange()
        {
            if (Values.Count > 0)
            {
                _receiveEvent.Set();
            }
            else
            {
                _receiveEvent.Reset();
            }
        }
        #endregion
        #region IEspaStream Members

        public void Push(Array buffer)
        {
            lock (this)
            {
                foreach (byte bVal in buffer)
                {
                    Values.Enqueue(bVal);
                }
                bufferChange();
            }
        }

        public void Pop()
        {
            lock (this)
            {
                Values.Dequeue();
                bufferChange();
            }
        }

        /// <summary>
        /// True once Dispose has asked the parse loop to exit; from then on Peek returns 0.
        /// </summary>
        public bool IsClosed
        {
            get { return _exitEvent.WaitOne(0); }
        }

        public byte Peek()
        {
            // Blocks with no timeout. An exit yields 0x00, which the scanner turns into EOF when
            // IsClosed is true.
            switch (WaitHandle.WaitAny(_waitHandles))
            {
                case 1:
                    lock (this)
                    {
                        return Values.Peek();
                    }
                case 0:
                    Trace.WriteLine("ParserStreamInternal exit.");
                    return 0x00;
                default:
                    Trace.WriteLine("Unknow event.");
                    return 0xFF;
            }
        }
        #endregion
    }
}
