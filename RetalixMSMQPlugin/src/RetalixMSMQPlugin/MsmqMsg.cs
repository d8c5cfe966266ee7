/*
 * XML-serialisable queue message that carries an XML payload as UTF-8 Base64 text in MESSAGE, next
 * to a SIGNATURE string.
 */
using System.Text;
using System.Xml.Serialization;
using DRAREREX.Misc;

namespace RetalixMSMQPlugin
{
    [XmlRoot(ElementName = "MSMQ_MSG")]
    public class MsmqMsg
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public MsmqMsg()
        {
        }

        public MsmqMsg(string xml)
        {
            // Null or empty xml leaves Message null, and GetXml then returns null.
            Message = StringEncoder.EncodeBase64(xml, Encoding.UTF8);
        }

        [XmlElement(ElementName = "MESSAGE")]
        public string Message;

        [XmlElement(ElementName = "SIGNATURE")]
        public string Signature = string.Empty;


        public string GetXml()
        {
            return StringEncoder.DecodeBase64(Message, Encoding.UTF8);
        }
    }
}
