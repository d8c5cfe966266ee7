/*
 * Picks and builds the server implementation for a configured port type. CreateServer maps each
 * PortType name except TCP to a builder, and any unmatched name falls back to TCP; each builder
 * reads only the config section its transport needs.
 */
using System;
using System.Collections.Generic;

namespace MixForward
{
    class ServerFactory
    {
        public static IServer CreateServer(MixForwardConfig config, ref string portType)
        {
            Dictionary<string, Func<MixForwardConfig, IServer>> serverTypes = new Dictionary<string, Func<MixForwardConfig, IServer>>();
            serverTypes[PortType.RS232] = createComServer;
            serverTypes[PortType.UDP] = createNetServerUdp;
            serverTypes[PortType.MSMQ] = createMSMQServer;
            serverTypes[PortType.PLUGIN] = createPluginServer;
            serverTypes[PortType.WEBSERVICE] = createWebService;

            // Null or unmatched names select TCP, including names in a different case, since the
            // dictionary uses the default case-sensitive comparer. "TCP" is then written back
            // through ref so the caller sees the type actually used.
            if (portType == null || !serverTypes.TryGetValue(portType, out Func<MixForwardConfig, IServer> create))
            {
                portType = PortType.TCPIP;
                create = createNetServerTCP;
            }

            return create(config);
        }

        private static IServer createNetServerTCP(MixForwardConfig config)
        {
            return new NetServer(config.ServerPort, System.Net.Sockets.ProtocolType.Tcp, null);
        }

        private static IServer createNetServerUdp(MixForwardConfig config)
        {
            // With MultiCast set, MultiCastIP is parsed and a malformed address throws here;
            // otherwise null is passed, as for TCP.
            return new NetServer(config.ServerPort, System.Net.Sockets.ProtocolType.Udp, config.MultiCast ? System.Net.IPAddress.Parse(config.MultiCastIP) : null);
        }

        private static IServer createComServer(MixForwardConfig config)
        {
            RS232Settings settings = config.RS232Settings;
            // Any positive DtrEnable or RtsEnable turns that line on; zero or negative leaves it
            // off.
            return new SerialPortServer(settings.PortName, settings.BaudRate, settings.DtrEnable > 0, settings.RtsEnable > 0);
        }

        private static IServer createMSMQServer(MixForwardConfig config)
        {
            return new MSMQServer(config.MSMQSettings);
        }

        private static IServer createPluginServer(MixForwardConfig config)
        {
            return new PluginServer(config);
        }

        private static IServer createWebService(MixForwardConfig config)
        {
            return new Server.WebServiceHolder(config.ServerPort);
        }
    }
}
