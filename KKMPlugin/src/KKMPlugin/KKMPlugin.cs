/*
 * Reads a device byte stream, decoding each byte with code page 866 into a buffer until CR or LF,
 * then splits the finished line on semicolons. A line is accepted when its first field is "#CREP",
 * it has more than six fields and its third field is an integer. That integer selects a packet
 * description loaded from kkm.xml in the constructor. The description's field names label the
 * line's values in a TransactionBlock, whose XML is raised through OnDataReady together with the
 * seventh field as the POS id. An integer with no description raises OnPosError instead. The
 * buffer survives between ProcessData calls, so a line split across calls is joined.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ForwardContracts;
using System.Xml.Serialization;
using System.Xml;
using DRAREREX.Misc;

namespace KKMPlugin
{
    /// <summary>
    /// One instance keeps the unfinished line between ProcessData calls, so each stream should be
    /// fed to a single instance.
    /// </summary>
    public class KKMPlugin : IPosPlugin2
    {
        /// <summary>
        /// One packet description from kkm.xml: Id is the function number expected in the third
        /// field of a line, and Fields lists the field names, separated by semicolons, in the order
        /// of the line's fields.
        /// </summary>
        public class PacketInfo
        {
            [XmlElement("Id")] public int Id { get; set; }
            [XmlElement("Name")] public string Name { get; set; }
            [XmlElement("Fields")] public string Fields { get; set; }
        }

        public class PacketInfoCollection
        {
            [XmlArray("Packets")]
            [XmlArrayItem("Packet")]
            public List<PacketInfo> Collection { get; set; }
        }

        /// <summary>
        /// Parsed form of PacketInfo kept in PACKETS; Fields[j] names the j-th field of a line,
        /// counting the prefix field as index 0.
        /// </summary>
        class PacketInternal
        {
            public string Name;
            public List<string> Fields;
        }

        #region Constants

        private const char DELIM = ';';
        private const char SPACE = ' ';
        private const string KKM_XML = "kkm.xml";
        private const string KKM_PREFIX = "#CREP";
        private const int KKM_MIN_PACKET_COUNT = 6;
        private const int FUNCTION_NUMBER_FIELD_INDEX = 2;
        private const int POS_ID_FIELD_INDEX = 6;

        #endregion

        /// <summary>
        /// Holds the characters of the current unterminated line; when a terminator arrives it is
        /// replaced, not cleared.
        /// </summary>
        private StringBuilder _inputDataBuffer = new StringBuilder();

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        public event EventHandler<ResponseEventArgs> OnResponse;

        public event EventHandler<PosErrorEventArgs> OnPosError;

        private Dictionary<int, PacketInternal> PACKETS = new Dictionary<int, PacketInternal>();

        private string folder
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        public KKMPlugin()
        {
            var serializer = new XmlSerializer(typeof(PacketInfoCollection));
            // The constructor throws if kkm.xml is missing next to the assembly or if two packets
            // share an Id.
            PacketInfoCollection data;
            using (var reader = new StreamReader(Path.Combine(folder, KKM_XML)))
                data = (PacketInfoCollection)serializer.Deserialize(reader);
            foreach (var item in data.Collection)
            {
                // Split keeps empty entries, so a trailing semicolon in Fields yields an extra
                // empty name.
                List<string> fields = item.Fields.Split(DELIM).ToList();
                PACKETS.Add(item.Id, new PacketInternal { Name = item.Name, Fields = fields });
            }
        }

        #region IPosPlugin2 Members

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // Both CR and LF end a line. For a CRLF pair the second terminator meets an
                    // empty buffer, whose single empty field fails the length check and is dropped
                    // silently, like any other line that fails the checks below.
                    if (data[i] == '\x0A' || data[i] == '\x0D')
                    {
                        string s = _inputDataBuffer.ToString();
                        _inputDataBuffer = new StringBuilder();
                        string[] raw_data = s.Split(DELIM);
                        int function_number;
                        // At least seven fields are required so that the function number at index
                        // 2 and the POS id at index 6 both exist.
                        if (raw_data.Length > KKM_MIN_PACKET_COUNT && raw_data[0] == KKM_PREFIX
                            && int.TryParse(raw_data[FUNCTION_NUMBER_FIELD_INDEX], out function_number))
                        {
                            PacketInternal packet;
                            if (PACKETS.TryGetValue(function_number, out packet))
                            {
                                var block = new TransactionBlock(function_number, packet.Name);
                                // Values beyond the described names are ignored, and names beyond
                                // the received values are left out; for example, 8 fields against
                                // 10 names give 8 elements.
                                int length = Math.Min(packet.Fields.Count, raw_data.Length);
                                for (int j = 0; j < length; j++)
                                {
                                    // Encoded spaces become real ones before trimming, so they are
                                    // trimmed too when they sit at either end. Quotes are removed
                                    // only after the outer spaces are gone, and any other & codes
                                    // are decoded later in AddValue.
                                    string raw_value = raw_data[j].Replace("&20", SPACE.ToString()).Trim(SPACE);
                                    string value = raw_value.Trim('"');
                                    block.AddValue(packet.Fields[j], value);
                                }

                                // The POS id is taken from the raw field, so it is trimmed of
                                // spaces and quotes but not decoded.
                                CSU.Call(this, OnDataReady, new DataReadyEventArgs(raw_data[POS_ID_FIELD_INDEX].Trim(SPACE, '"'), block.Xml));
                            }
                            else
                            {
                                string error_str = string.Format("Not found description for function(EventID) {0} in file {1}!", function_number, KKM_XML);
                                CSU.Call(this, OnPosError, new PosErrorEventArgs(new Exception(error_str)));
                            }
                        }
                    }
                    else
                    {
                        // Each byte is decoded on its own with code page 866, which maps one byte
                        // to one character.
                        _inputDataBuffer.Append(Encoding.GetEncoding(866).GetString(data, i, 1));
                    }
                }
            }
        }

        public string GetPluginType()
        {
            return "KKM";
        }

        public string GetFullDescription()
        {
            return "KKM Plugin";
        }

        #endregion
    }
}
