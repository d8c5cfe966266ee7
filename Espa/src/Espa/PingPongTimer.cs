/*
 * A watchdog timer raises OnTimeout every PongTimeout milliseconds until Ping or Pong restarts the
 * countdown. With Infinite, which is the default, it never fires. A new PongTimeout takes effect
 * only at the next Ping or Pong.
 */
using System;
using System.Threading;
using DRAREREX.Misc;

namespace Espa
{
    internal class PingPongTimer : IDisposable
    {
        public PingPongTimer() : this(Timeout.Infinite) { }
        public PingPongTimer(int timeout)
        {
            PongTimeout = timeout;

            _pongTimer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
            change(timeout);
        }

        private Timer _pongTimer;
        private void OnTimer(object state)
        {
            lock (this)
            {
                // Raised under the lock, so Ping and Pong wait until the handlers have returned.
                CSU.Call(this, OnTimeout);
            }
        }

        public void Ping()
        {
            lock (this)
            {
                change(PongTimeout);
            }
        }

        public void Pong()
        {
            lock (this)
            {
                change(PongTimeout);
            }
        }

        public int PongTimeout { get; set; }

        private void change(int pongTime)
        {
            // The same value serves as due time and period, so a missed Pong repeats the timeout
            // at that interval.
            _pongTimer.Change(pongTime, pongTime);
        }
        public event EventHandler OnTimeout;

        public void Dispose()
        {
            _pongTimer.Dispose();
        }
    }
}
