/*
 * Builds one outgoing transaction step as a small XML document. It has a TransactionBlock root
 * holding FunctionNumber, FunctionName and TransactionTimestamp children, and callers append more
 * name/value elements with AddValue. The timestamp is local time taken when the block is created,
 * formatted to milliseconds with no zone.
 */
using System;
using System.Xml;

namespace NumeronPlugin
{
    /// <summary>Отдельный блок транзакции</summary>
    class TransactionBlock
    {
        /// <summary>Блок транзакции</summary>
        private const string TRANSACTION_BLOCK = "TransactionBlock";

        /// <summary>Номер функции</summary>
        private const string FUNCTION_NUMBER = "FunctionNumber";
        
        /// <summary>Имя функции</summary>
        private const string FUNCTION_NAME = "FunctionName";
        
        /// <summary>Данные о времени</summary>
        private const string TIMESTAMP = "TransactionTimestamp";

        /// <summary>Формат изображения информации о времени.</summary>
        private const string TIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

        public XmlDocument Xml { get; private set; }

        public TransactionBlock(int functionNumber, string functionName)
        {
            Xml = new XmlDocument();
            // The root has to exist first, because AddValue appends to DocumentElement.
            Xml.AppendChild(Xml.CreateElement(TRANSACTION_BLOCK));
            AddValue(FUNCTION_NUMBER, functionNumber.ToString());
            AddValue(FUNCTION_NAME, functionName);
            AddValue(TIMESTAMP, DateTime.Now.ToString(TIME_FORMAT));
        }

        public void AddValue(string name, string value)
        {
            // The name becomes an element name, so it must be a valid XML name. The value is set
            // as InnerText, which escapes markup.
            var element = Xml.CreateElement(name);
            element.InnerText = value;
            Xml.DocumentElement.AppendChild(element);
        }
    }
}
