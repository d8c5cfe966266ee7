using System;
using System.Collections.Generic;

namespace MixForward
{
    class ServerFactory
    {
        /// <summary>
        /// Builds the input server named by portType. Any unknown value, including TCP itself,
        /// falls back to TCP and portType is rewritten to "TCP" so the caller sees the type
        /// actually used.
        /// </summary>
        public static IServer CreateServer(MixForwardConfig config, ref string portType)
        {
            // The lookup table is rebuilt on every call; keys are the PortType constants and
            // matching is case-sensitive.
            Dictionary<string, Func<MixForwardConfig, IServer>> m_ServerTypes = new Dictionary<string, Func<MixForwardConfig, IServer>>();
            m_ServerTypes[PortType.RS232] = createComServer;
            m_ServerTypes[PortType.UDP] = createNetServerUdp;
            m_ServerTypes[PortType.MSMQ] = createMSMQServer;
            m_ServerTypes[PortType.PLUGIN] = createPluginServer;
            m_ServerTypes[PortType.WEBSERVICE] = createWebService;

            if (portType == null || !m_ServerTypes.TryGetValue(portType, out Func<MixForwardConfig, IServer> d))
            {
                portType = PortType.TCPIP;
                d = createNetServerTCP;
            }

            return d(config);
        }

        /// <summary>
        /// TCP never joins a multicast group, so the address is always null.
        /// </summary>
        private static IServer createNetServerTCP(MixForwardConfig config)
        {
            return new NetServer(config.ServerPort, System.Net.Sockets.ProtocolType.Tcp, null);
        }

        private static IServer createNetServerUdp(MixForwardConfig config)
        {
            // Multicast only applies to UDP; when enabled, MultiCastIP must parse as an IP address
            // or Parse throws here.
            return new NetServer(config.ServerPort, System.Net.Sockets.ProtocolType.Udp, config.MultiCast ? System.Net.IPAddress.Parse(config.MultiCastIP) : null);
        }

        private static IServer createComServer(MixForwardConfig config)
        {
            RS232Settings rS232Settings = config.RS232Settings;
            // DTR and RTS are stored as numbers; any value above zero turns the line on.
            return new SerialPortServer(rS232Settings.PortName, rS232Settings.BaudRate, rS232Settings.DtrEnable > 0, rS232Settings.RtsEnable > 0);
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
