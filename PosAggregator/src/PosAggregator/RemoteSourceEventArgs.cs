/*
 * Event data about one remote source, carrying its status together with either a text message or a
 * replication result and a restore flag. Each property is set once by a constructor and has a
 * private setter.
 */
using DRAREREX.Misc;
using PosAggregator.Data;

namespace PosAggregator
{
    public class RemoteSourceEventArgs : System.EventArgs
    {
        public RemoteSourceStatus Server { get; private set; }
        public string Message { get; private set; }
        public IReplicateResult Result { get; private set; }
        public bool RestoreFromFail { get; private set; }

        /// <summary>
        /// Message becomes an empty string, Result null and RestoreFromFail false.
        /// </summary>
        public RemoteSourceEventArgs(RemoteSourceStatus server)
            : this(server, string.Empty)
        {
        }

        public RemoteSourceEventArgs(RemoteSourceStatus server, string message)
            : this(server, message, null, false)
        {
        }

        /// <summary>
        /// For result events Message is null rather than empty.
        /// </summary>
        public RemoteSourceEventArgs(RemoteSourceStatus server, IReplicateResult result, bool restoreFromFail)
            : this(server, null, result, restoreFromFail)
        {
        }

        public RemoteSourceEventArgs(RemoteSourceStatus server, string message, IReplicateResult result, bool restoreFromFail)
        {
            Server = server;
            Message = message;
            Result = result;
            RestoreFromFail = restoreFromFail;
        }
    }
}
