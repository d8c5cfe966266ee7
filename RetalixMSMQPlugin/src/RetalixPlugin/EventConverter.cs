/*
 * Flattens a store point event into one level of XML. The first event header's fields become child
 * elements of TransactionBlock, followed by one Param_ element for each parameter of the first
 * Params group. Any exception yields null, which CryptoXml.Crypt passes on as its own null result.
 */
using System;
using System.Xml;
using DRAREREX.Misc;

namespace RetalixPlugin
{
    internal static class EventConverter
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
                var doc = new XmlDocument();
                XmlNode block = doc.AppendChild(doc.CreateElement(TRANSACTION_BLOCK));

                // Only the first header is used; an empty header collection throws here, is
                // swallowed below and gives null.
                var eventHeader = evnt.EventHeaderCollection[0];
                // TransactionType is written under the element name FunctionNumber.
                block.AppendChild(doc.CreateElement(FUNCTION_NUMBER)).InnerText = eventHeader.TransactionType;
                block.AppendChild(doc.CreateElement(STATUS)).InnerText = eventHeader.Status;
                block.AppendChild(doc.CreateElement(TIME)).InnerText = eventHeader.TimeStamp;
                block.AppendChild(doc.CreateElement(TERMINAL)).InnerText = eventHeader.Terminal;
                block.AppendChild(doc.CreateElement(AUTHORIZER)).InnerText = eventHeader.Authorizer;
                block.AppendChild(doc.CreateElement(OPERATOR)).InnerText = eventHeader.Operator;

                // Only the first Params group is converted; later groups are ignored.
                if (evnt.ParamsCollection.Count > 0)
                    foreach (Param convParam in evnt.ParamsCollection[0].ParamCollection)
                    {
                        // Spaces in the name become underscores so it can serve as an element
                        // name, e.g. "Item Code" becomes Param_Item_Code; a null name or other
                        // invalid characters throw.
                        XmlNode param = block.AppendChild(doc.CreateElement(PARAM + convParam.Name.Replace(' ', '_')));
                        param.InnerText = convParam.Value;
                    }
                return doc;
            }
            catch { }
            return null;
        }
    }
}
