/*
 * Turns one incoming byte stream into per-client XML documents. Bytes from ProcessData go to a
 * BlockSplitter keyed on the TransactionBlock start and end tags. Each completed block is parsed
 * by XmlGetter and raised through OnDataReady with a client key. The key is the StationNumber
 * child's text, or otherwise the address from the latest PluginAdditionalInfo. Parse failures
 * reach callers through OnPosError.
 */
using System.Text;
using System.Xml;
using ForwardContracts;
using ForwardCommon.StreamProcessor;
using SplitterPlugin.StreamProcessor;

namespace SplitterPlugin.Plugin
{
    public class SplitterPlugin : IPosPlugin2
    {
        #region Global constants
        /// <summary>
        /// Code page used to decode block bytes into text for XML parsing; the markers themselves
        /// are matched as ASCII bytes.
        /// </summary>
        private const int CODE_PAGE = 1251;
        #endregion

        #region Private constants
        private static readonly string PLUGIN_TYPE = "SplitterPlugin";
        private static readonly string PLUGIN_DESCR = "Plugin for splitting single XML byte stream into different clients";

        private static readonly string BLOCK_NODE = "TransactionBlock";
        private static readonly string START_BLOCK = string.Format("<{0}>", BLOCK_NODE);
        private static readonly string END_BLOCK = string.Format("</{0}>", BLOCK_NODE);

        private static readonly string CLIENT_NODE = "StationNumber";

        #endregion

        #region Private variables
        private IByteStreamSplitter _splitter 
            = new ForwardCommon.StreamProcessor.BlockSplitter(System.Text.Encoding.ASCII.GetBytes(START_BLOCK),
                                                 System.Text.Encoding.ASCII.GetBytes(END_BLOCK));
        private IXmlGetter _xmlGetter 
            = new global::SplitterPlugin.StreamProcessor.XmlGetter(System.Text.Encoding.GetEncoding(CODE_PAGE));
        #endregion

        public SplitterPlugin()
        {
            _splitter.OnDataReady += onSplitterDataReady;
            // Parser errors are passed on with the XmlGetter, not this plugin, as sender.
            _xmlGetter.OnPosError += (sender, e) =>
            {
                if (OnPosError != null)
                {
                    OnPosError(sender, e);
                }
            };
        }

        #region IPosPlugin Members

        public string GetPluginType()
        {
            return PLUGIN_TYPE;
        }

        public string GetFullDescription()
        {
            return PLUGIN_DESCR;
        }

        protected PluginAdditionalInfo PluginAdditionalInfo { get; set; }

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            // This is stored before the bytes go in, because blocks finished inside AddBytes call
            // onSplitterDataReady synchronously and may read this address. A block that spans two
            // calls takes the info of the call that completes it.
            PluginAdditionalInfo = info;
            _splitter.AddBytes(data);
        }

        /// IPosPlugin2 members
        public event System.EventHandler<PosErrorEventArgs> OnPosError;

        private void onSplitterDataReady(object sender, ForwardCommon.StreamProcessor.DataReadyArgs e)
        {
            // Parsing is skipped entirely when nothing is subscribed.
            if (OnDataReady != null)
            {
                XmlDocument buf = _xmlGetter.GetXml(e.Data);
                if (buf != null)
                {
                    // The indexer returns the first child element with that name, which here is
                    // the root, since every block begins with the start tag.
                    XmlNode transactionNode = buf[BLOCK_NODE];

                    if (transactionNode != null)
                    {
                        XmlNode clientNode = transactionNode[CLIENT_NODE];

                        if (clientNode != null)
                        {
                            // For a block holding <StationNumber>7</StationNumber>, the client key
                            // is "7".
                            OnDataReady(this, new DataReadyEventArgs(clientNode.InnerText, buf));
                            return;
                        }
                        else
                        {
                            OnDataReady(this, 
                                        new DataReadyEventArgs(
                                            PluginAdditionalInfo.Address.ToString(),
                                            buf));
                        }
                    }
                }
            }
        }

        public event System.EventHandler<DataReadyEventArgs> OnDataReady;
        public event System.EventHandler<ResponseEventArgs> OnResponse;
        #endregion
    }
}
