/*
 * Builds one XML document per received line. Its TransactionBlock root first gets the function
 * number, the packet name and the local creation time to the millisecond. After these comes one
 * element per field, added by KKMPlugin through AddValue. AddValue decodes &-escapes in each value
 * before storing it as element text, and uses the field name as given for the element name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace KKMPlugin
{
    class TransactionBlock
    {
        #region Constants

        const string TRANSACTION_BLOCK = "TransactionBlock";
        const string FUNCTION_NUMBER = "FunctionNumber";
        const string FUNCTION_NAME = "FunctionName";
        const string TIMESTAMP = "TransactionTimestamp";
        const string TIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

        #endregion

        public XmlDocument Xml { get; private set; }
        /// <summary>
        /// Matches &amp; followed by exactly two hex digits; any further digit stays as plain text.
        /// </summary>
        Regex _regex = new Regex(@"\&(?<val>[0-9a-fA-F]{2})");

        public TransactionBlock(int functionNumber, string functionName)
        {
            Xml = new XmlDocument();
            Xml.AppendChild(Xml.CreateElement(TRANSACTION_BLOCK));
            AddValue(FUNCTION_NUMBER, functionNumber.ToString());
            AddValue(FUNCTION_NAME, functionName);
            AddValue(TIMESTAMP, DateTime.Now.ToString(TIME_FORMAT));
        }

        public void AddValue(string name, string value)
        {
            var dict = new Dictionary<string, string>();

            // These run before the regex, which would otherwise read "&451" as the two-digit code
            // "&45" followed by a literal 1.
            value = value.Replace("&451", "ё");
            value = value.Replace("&B8", "ё");

            for (var m = _regex.Match(value); m.Success; m = m.NextMatch()) 
            {
                var hex = m.Groups["val"].Value;
                // Each code is a Windows-1251 byte; for example "&41" becomes "A" and "&C0" "А".
                var charByte = Convert.ToByte(hex, 16);
                var ch = Encoding.GetEncoding(1251).GetString(new [] { charByte });
                hex = "&"+hex;
                // Keyed by the escape text, so a code repeated in the value is stored once, and
                // Replace then changes every occurrence of it.
                dict[hex] = ch;
            }

            var new_value = value;
            foreach (var kv in dict)
            {
                new_value = new_value.Replace(kv.Key, kv.Value);
            }

            XmlElement element = Xml.CreateElement(name);
            element.InnerText = new_value;
            Xml.DocumentElement.AppendChild(element);
        }
    }
}
