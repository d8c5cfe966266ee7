using System;
using ForwardContracts;

namespace MixForward
{
    /// <summary>
    /// A client of an input server: its id (the key of its plugin and log) and a name to show.
    /// </summary>
    public class ServerEventArgs : EventArgs
    {
        public ServerEventArgs(string clientId, string clientName)
        {
            ClientId = clientId;
            ClientName = clientName;
        }

        public string ClientId { get; private set; }

        public string ClientName { get; private set; }
    }

    /// <summary>
    /// Data received from a client, with what the server knows about its source.
    /// </summary>
    public class ServerDataEventArgs : ServerEventArgs
    {
        public ServerDataEventArgs(string clientId, string clientName, byte[] data, PluginAdditionalInfo info)
            : base(clientId, clientName)
        {
            Data = data;
            Info = info;
        }

        public byte[] Data { get; private set; }

        public PluginAdditionalInfo Info { get; private set; }
    }
}
