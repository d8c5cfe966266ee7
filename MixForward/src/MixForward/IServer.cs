/*
 * Defines a named, disposable server that starts, stops, sends bytes to a client by id and raises
 * connect, disconnect, data and error events; PortType holds the transport names ServerFactory
 * matches.
 */
using System;
using DRAREREX.Misc;

namespace MixForward
{
    interface IServer : IDisposable, IErrorReporter
    {
        string Name { get; }
        event EventHandler<ServerEventArgs> OnClientConnected;
        event EventHandler<ServerEventArgs> OnClientDisconnected;
        event EventHandler<ServerDataEventArgs> OnDataReceived;

        bool Start();
        void Stop();
        bool Send(string clientId, byte[] data);
    }

    static class PortType
    {
        public const string TCPIP = "TCP";
        public const string UDP = "UDP";
        public const string RS232 = "RS232";
        public const string MSMQ = "MSMQ";
        public const string PLUGIN = "PLUGIN";
        public const string WEBSERVICE = "WEBSERVICE";
    }
}
