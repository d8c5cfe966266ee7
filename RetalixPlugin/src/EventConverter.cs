/*
 * Turns one deserialized point-of-sale event into a flat XmlDocument rooted at TransactionBlock.
 * Its child elements come from the event's first header and then from its first parameter group.
 * Any exception while building makes the method return null, so callers never receive a partial
 * document.
 */
using System;

using System.Xml;

namespace RetalixPlugin
{
    static class EventConverter
    {
        private const string TRANSACTION_BLOCK = "TransactionBlock";
        private const string FUNCTION_NUMBER = "FunctionNumber";
        private const string STATUS = "Status";
        private const string TIME = "TimeStamp";
        private const string TERMINAL = "Terminal";
        private const string AUTHORIZER = "Authorizer";
        private const string OPERATOR = "Operator";
        private const string PARAM = "Param_";

        public static XmlDocument ToPosXml(StorePoint_PositiveEvent evnt)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode posTransBlock = xmlDoc.AppendChild(
                    xmlDoc.CreateElement(TRANSACTION_BLOCK)
                    );

                // Index 0 throws when there is no header, which lands in the catch and yields
                // null; GetXMLS only passes on events that have at least one header.
                EventHeader header = evnt.EventHeaderCollection[0];
                
                posTransBlock.AppendChild(xmlDoc.CreateElement(FUNCTION_NUMBER)).InnerText   = header.TransactionType;
                posTransBlock.AppendChild(xmlDoc.CreateElement(STATUS)).InnerText            = header.Status;
                posTransBlock.AppendChild(xmlDoc.CreateElement(TIME)).InnerText              = header.TimeStamp;
                posTransBlock.AppendChild(xmlDoc.CreateElement(TERMINAL)).InnerText          = header.Terminal;
                posTransBlock.AppendChild(xmlDoc.CreateElement(AUTHORIZER)).InnerText        = header.Authorizer;
                posTransBlock.AppendChild(xmlDoc.CreateElement(OPERATOR)).InnerText          = header.Operator;

                if (evnt.ParamsCollection.Count > 0)
                {
                    // Only the first Params group is read, and any later groups are not converted.
                    foreach (Param param in evnt.ParamsCollection[0].ParamCollection)
                    {
                        // Spaces become underscores because element names cannot contain them,
                        // e.g. Name "Card Type" with Value "Visa" gives
                        // <Param_Card_Type>Visa</Param_Card_Type>; a null Name or other illegal
                        // characters throw, and then the whole result becomes null.
                        XmlNode pParam = posTransBlock.AppendChild(xmlDoc.CreateElement(PARAM + param.Name.Replace(' ', '_')));
                        pParam.InnerText = param.Value;
                    }
                }

                return xmlDoc;
            }
            catch { }

            return null;
        }
    }
}
