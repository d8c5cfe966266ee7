/*
 * Contract for a disposable connection that sends raw byte commands through Put, runs between
 * Start and Stop, and reports received data, errors and lifecycle changes through events.
 */
using System;
using DRAREREX.Misc;

namespace AlertNursesContract {
    public interface IAlertNursesConnector :IDisposable {
        bool IsEmpty { get; }
        bool IsConnected { get; }
        int CommandInterval { get; set; }
        void Put(Byte[] command);
        void Start();
        void Stop();
        event ContainingEventHandler<Object> OnDataReceived;
        event ContainingEventHandler<Exception> OnError;
        event EventHandler OnStarted;
        event EventHandler OnStopped;
        event EventHandler OnInit;
    }
}
