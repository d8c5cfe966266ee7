/*
 * Implements the IPosPlugin entry point for the Aloha spy feed. Translate receives raw bytes,
 * assembles them into lines ended by CR or LF, and splits each line into a two-letter command
 * code, message text and numeric device id. For each recognized line, Process builds one
 * XmlDocument, lets AlohaProcessor add the command-specific fields, and adds the document to
 * out_Val keyed by device id. Processing errors go to OnPosError rather than to the caller. The
 * line buffer and the processor's check number are instance state, so partial lines and the
 * current check carry over between Translate calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ForwardContracts;
using System.Security.Cryptography;
using System.Xml;

namespace AlohaSpyPlugin
{
    public class AlohaSpyPlugin : IPosPlugin 
    {
        private StringBuilder _inputDataBuffer = new StringBuilder();

        private AlohaProcessor _processor = new AlohaProcessor();

        /// <summary>
        /// Максимальный размер буфера входных данных
        /// </summary>
        private readonly int BUFFER_LENGTH = 1000;

        /// <summary>
        /// Конструктор класса AlohaSpyPlugin
        /// </summary>
        public AlohaSpyPlugin()
        {
        }                                              

        /// <summary>
        /// Возвращает полное описание плагина
        /// </summary>
        public string GetFullDescription()
        {
            return "Implementation of the AlohaSpy protocol V.1";
        }

        /// <summary>
        /// Возвращает тип плагина
        /// </summary>
        public string GetPluginType()
        {
            return "AlohaSpyPlugin";
        }

        /// <summary>
        /// Преобразует входные данные (in_Val) в выходные (out_Val)
        /// и возвращает результат в интерфейсе IReturnType. 
        /// </summary>
        public IReturnType Translate(object in_Val, ref List<KeyValuePair<string, object>> out_Val)
        {            
            // Input that is not a byte array is skipped, but the same zero result is still
            // returned.
            byte[] input = in_Val as byte[];           
            if (input != null)
            {
                foreach (byte inpCh in input)
                {
                    byte[] b = { inpCh };
                    // CR and LF each end a line, so a CRLF pair also produces an empty line, which
                    // fails _rx and is dropped.
                    if (inpCh == 10 || inpCh == 13)
                    {
                        // Обнаружен признак конца
                        string lastMessage = _inputDataBuffer.ToString();
                        _inputDataBuffer.Length = 0;
                        Match result = _rx.Match(lastMessage);
                        if (result.Success)
                        { // Message recieved.
                            string id = result.Groups["id"].Value;
                            string code = result.Groups["code"].Value;
                            // The greedy msg group keeps every tab except the final one before the
                            // id, and trimming removes the leftover edge tabs. For example,
                            // "IT\tNAME\t141.55\t1.000\t\t5" gives msg "NAME\t141.55\t1.000" and
                            // id "5".
                            string msg = result.Groups["msg"].Value.Trim('\t');

                            Process(lastMessage, id, code, msg, ref out_Val);
                        }
                    }
                    else
                    {
                        // Once more than BUFFER_LENGTH characters collect without a line end, the
                        // buffer is emptied before the next byte is added, so the start of that
                        // long line is dropped.
                        if (_inputDataBuffer.Length > BUFFER_LENGTH)
                        {
                            _inputDataBuffer.Length = 0;
                        }

                       // Each byte is decoded on its own as ASCII and appended as one character.
                       _inputDataBuffer.Append(Encoding.ASCII.GetString(b));
                    }
                }
            }      
            // The result is always 0, and the raw input is handed back as the error data.
            return new AlohaSpyReturnType(0, in_Val);
        }

        protected void Process(string source, string id, string code, string msg, ref List<KeyValuePair<string, object>> out_Val)
        {
            try
            {
                #region Определяем тип команды и обрабатываем её
                
                XmlDocument doc = new XmlDocument();
                XmlNode rootNode = doc.AppendChild(doc.CreateElement(AlohaXmlParams.TRANSACTIONBLOCK));
                // Tabs are turned into spaces in the stored copy of the whole line.
                rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.SOURCE)).InnerText = source.Replace('\t', ' '); // Сохраняем исходную строку
                rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.DEVICEID)).InnerText = id;

                // An unknown code throws here, and the catch below turns it into an OnPosError
                // event, so nothing is added to out_Val for that line.
                if (!_processor._functionNumber.ContainsKey(code))
                {
                    string message = string.Format("Unknown command '{0}' from source '{1}'", code, source.Replace('\t',' '));
                    throw new Exception(message);
                }

	            _processor._functionNumber[code].Call(doc, rootNode, msg, code);

                // The document is added by reference, so item_total appended below still shows up
                // in this entry. If GetTotal throws, the entry stays in out_Val without
                // item_total.
                out_Val.Add(new KeyValuePair<string, object>(id, doc));

                XmlNode item_price = rootNode.SelectSingleNode(AlohaXmlParams.ITEM_PRICE);
                XmlNode item_count = rootNode.SelectSingleNode(AlohaXmlParams.ITEM_COUNT);
                // Only the OnIT and OnVX handlers write both fields, so item_total appears only
                // for item and void lines.
                if (item_price != null && item_count != null)
                {
                    rootNode.AppendChild(doc.CreateElement(AlohaXmlParams.ITEM_TOTAL)).InnerText = _processor.GetTotal(item_price.InnerText, item_count.InnerText);
                }
                #endregion
               
            }
            catch (Exception exc)
            {
                // With no subscriber, the exception is dropped and the line produces no event.
                if (OnPosError != null)
                    OnPosError(this, new PosErrorEventArgs(exc));
            }
        }

        #region Regular Expressions

        /// <summary>
        /// Шаблон для парсинга входящего сообщения.
        /// Формат сообщения: CC\tMMM...\tNNN
        /// CC - код команды.
        /// MMM... - само сообщение
        /// NNN - идентификатор кассы
        /// </summary>
        private readonly Regex _rx = new Regex(@"(?<code>.{2})\t+(?<msg>.+)\t+\s*(?<id>[0-9]+)$");
        #endregion

        #region IPosPlugin Members

        // This is our OnPosError event. Our plugin is only *required* to implement this event
        public event EventHandler<PosErrorEventArgs> OnPosError;

        #endregion
    }

    /// <summary>
    /// Holds a numeric status and an object. Result and GetMessageError both report the status,
    /// GetErrorData returns the object, and GetErrorForPos always returns null.
    /// </summary>
    public class AlohaSpyReturnType : IReturnType
    {
        private int _errorType;
        private object _errorData;
        public AlohaSpyReturnType(int errorType, object errorData)
        {
            _errorType = errorType;
            _errorData = errorData;
        }
        public object GetErrorData()
        {
            return _errorData;
        }

        public object GetErrorForPos()
        {
            return null;
        }

        public string GetMessageError()
        {
            return _errorType.ToString();
        }

        public long Result()
        {
            return _errorType;
        }
    }    
}
