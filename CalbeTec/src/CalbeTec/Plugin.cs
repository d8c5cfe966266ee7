/*
 * Turns a raw byte stream of XML event messages into transformed XML documents tagged with a till
 * id. Incoming chunks go to a BlockSplitter that cuts out each complete POSEventMessage element,
 * tags included. Each block is parsed, run through an XSLT loaded once at construction, and raised
 * through OnDataReady. Exceptions from splitting, parsing or transforming reach ProcessData and
 * are reported through OnPosError rather than thrown to the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using ForwardCommon.StreamProcessor;
using ForwardContracts;
using DRAREREX.Misc;

namespace CalbeTec
{
	public class Plugin : IBasePosPlugin, IPosPlugin2
	{
        static readonly string START_BLOCK = string.Format("<{0}>", BLOCK_NODE);
        static readonly string END_BLOCK = string.Format("</{0}>", BLOCK_NODE);
        static readonly Encoding ENCODING = Encoding.UTF8;
        /// <summary>
        /// The start and end patterns are the UTF-8 bytes of the tags, so a block is emitted only
        /// once its full closing tag has arrived, possibly across several ProcessData calls.
        /// </summary>
        IByteStreamSplitter _splitter = new BlockSplitter(ENCODING.GetBytes(START_BLOCK), ENCODING.GetBytes(END_BLOCK));
        XslCompiledTransform _transform = new XslCompiledTransform();

		public Plugin()
		{
            try
            {
                _splitter.OnDataReady += onDataReady;
                // The stylesheet path is resolved against the folder of the running assembly, not
                // the working directory.
                _transform.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), XSLT));
            }
            catch (Exception)
            {
                onError(new Exception(string.Format("Cannot load {0}", XSLT)));
            }
        }

		#region IBasePosPlugin Members

		public void ProcessData(byte[] data, PluginAdditionalInfo info)
		{
			try
			{
				// Blocks are parsed synchronously inside this call. An exception from onDataReady
				// ends up here, and the remaining bytes of this chunk are not fed to the splitter.
				_splitter.AddBytes(data);
			}
			catch (Exception ex)
			{
				onError(ex);
			}
		}

		public string GetPluginType() { return "BelroLia"; }

		public string GetFullDescription() { return "Implementation of the Pick'n'Pay protocol"; }
		
		#endregion

        #region IPosPlugin2 Members

        public event EventHandler<DataReadyEventArgs> OnDataReady;
        public event EventHandler<PosErrorEventArgs> OnPosError;
        /// <summary>
        /// Subscriptions are discarded, so handlers attached here are never called.
        /// </summary>
        public event EventHandler<ResponseEventArgs> OnResponse { add { } remove { } }

        #endregion

        #region Logic

        void onDataReady(object sender, DataReadyArgs e)
        {
            using (MemoryStream inputStream = new MemoryStream(e.Data))
            {
                using (StreamReader reader = new StreamReader(inputStream, ENCODING))
                {
                    XPathDocument document = new XPathDocument(reader);
                    XmlDocument outputDocument = new XmlDocument();
                    using (XmlWriter writer = outputDocument.CreateNavigator().AppendChild())
                    {
                        _transform.Transform(document, writer);
                    }

                    // The .//till query returns the first till element anywhere in the transformed
                    // output. A missing or empty one falls back to ALL_POS_ID.
                    XmlNode tillNode = outputDocument.SelectSingleNode(XPATH_TILL_NODE);
                    string tillId = tillNode == null ? string.Empty : tillNode.InnerText;
                    if (string.IsNullOrEmpty(tillId))
                    {
                        tillId = ALL_POS_ID;
                    }

                    OnDataReady(this, new DataReadyEventArgs(tillId, outputDocument));
                }
            }
        }

        void onError(Exception ex)
        {
            CSU.Call(this, OnPosError, new PosErrorEventArgs(ex));
        }

        #endregion

        const string XSLT = "CalbeTecEvents.xslt";
        const string BLOCK_NODE = @"POSEventMessage";
        const string XPATH_TILL_NODE = @".//till";
        const string ALL_POS_ID = @"*";
    }
}
