/*
 * Defines the XML-serializable configuration, with root element mix_forward_configuration, and its
 * nested RS232, MSMQ and forward-target types. XmlSerializer creates the object first and then
 * sets only the members present in the XML, so the field initializers act as defaults for missing
 * elements.
 */
using System.Xml;
using System.Xml.Serialization;

namespace MixForward
{
    [XmlRoot(ElementName = "mix_forward_configuration")]
    public class MixForwardConfig
    {
        public const int DEFAULT_SERVER_PORT = 2555;
        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes.
        /// </summary>
        public const int DEFAULT_LOG_SIZE = 5 * 1024 * 1024;
        public const string DEFAULT_PROTOCOL_NAME = "None";
        public const string DEFAULT_MULTICAST_IP = "224.5.6.7";

        public string InputPortType;
        public bool MultiCast;
        public int PingTime;

        [XmlElement("RS232_settings")]
        public RS232Settings RS232Settings;

        [XmlElement("MSMQ_settings")]
        public MSMQSettings MSMQSettings;

        /// <summary>
        /// Serialized as a forwards wrapper element containing one forward element per entry.
        /// </summary>
        [XmlArray(ElementName = "forwards"), XmlArrayItem(ElementName = "forward")]
        public Forward[] Forwards;

        /// <summary>
        /// The PluginSettings element is kept as raw, unparsed XML, so its contents can take any
        /// shape.
        /// </summary>
        [XmlAnyElement("PluginSettings")]
        public XmlElement PluginSettings;

        public int ServerPort = DEFAULT_SERVER_PORT;
        public string MultiCastIP = DEFAULT_MULTICAST_IP;
        public string ProtocolName = DEFAULT_PROTOCOL_NAME;
        public int LogFileMaxSize = DEFAULT_LOG_SIZE;
    }

    public class RS232Settings
    {
        [XmlAttribute]
        public string PortName;
        [XmlAttribute]
        public int BaudRate;
        [XmlAttribute]
        public int RtsEnable;
        [XmlAttribute]
        public int DtrEnable;
    }
    public class MSMQQueue
    {
        [XmlAttribute]
        public string Path;
        [XmlAttribute]
        public string Terminal;
    }

    public class MSMQSettings
    {
        [XmlAttribute]
        public int ReconnectTimeout;

        [XmlAttribute]
        public bool NoTimeFilter;

        [XmlAttribute]
        public bool DeleteMessages;

        /// <summary>
        /// With no wrapper element, each Queue element sits directly under MSMQ_settings.
        /// </summary>
        [XmlElement(ElementName = "Queue")]
        public MSMQQueue[] Queues;
    }

    public class Forward
    {
        [XmlAttribute(AttributeName = "ip")]
        public string Ip;
        [XmlAttribute(AttributeName = "port")]
        public int Port;
        [XmlAttribute(AttributeName = "id")]
        public string Id;
    }
}
