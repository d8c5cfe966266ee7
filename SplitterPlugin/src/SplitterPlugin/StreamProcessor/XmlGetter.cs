/*
 * Parses a byte array into an XmlDocument using the encoding given at construction. On any failure
 * it raises OnPosError and returns null instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ForwardContracts;

namespace SplitterPlugin.StreamProcessor
{
    internal class XmlGetter : IXmlGetter
    {
        private Encoding _encoding;

        public XmlGetter(Encoding encoding)
        {
            _encoding = encoding;
        }

        #region IXmlGetter Members

        public XmlDocument GetXml(byte[] data)
        {
            try
            {
                using (MemoryStream sourceStream = new MemoryStream(data))
                using (StreamReader streamReader = new StreamReader(sourceStream, _encoding))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver set, Load fetches no external DTDs or entities.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(streamReader);
                    return xmldoc;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up here, whether from malformed XML or from null data
                // rejected by MemoryStream. Without a subscriber the exception is lost, and only
                // the null result remains.
                if (OnPosError != null)
                {
                    OnPosError(this, new PosErrorEventArgs(ex));
                }
            }

            return null;
        }

        public event EventHandler<PosErrorEventArgs> OnPosError;

        #endregion
    }
}
