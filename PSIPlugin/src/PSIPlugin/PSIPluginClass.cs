/*
 * Turns a raw byte stream into XML events. Bytes build up in a line buffer, and each carriage
 * return or line feed ends a line, which is matched against a Type/Channel/ID/Status pattern. A
 * matching line becomes a TransactionBlock document, raised through OnDataReady with its channel.
 * The buffer lives across ProcessData calls, so a line split over two chunks is joined before it
 * is parsed. Any exception during processing is reported through OnPosError instead.
 */
using System;
using System.Diagnostics.Contracts;
using ForwardContracts;
using DRAREREX.Misc;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace PSIPlugin
{
    public class PSIPluginClass : IPosPlugin2
    {
        #region constants
        private const string TRANSACTION_BLOCK = "TransactionBlock";
        private const string FUNCTION_NUMBER = "FunctionNumber";
        private const string TRANSACTION_TIMESTAMP = "TransactionTimestamp";

        private const string FUNCTION_NUMBER_START_RECORD = "1";
        private const string FUNCTION_NUMBER_STOP_RECORD = "2";

        private const int BUFF_LENGTH = 5120;
        #endregion

        #region private fields
        /// <summary>
        /// Holds the characters of the current unfinished line between calls.
        /// </summary>
        private readonly StringBuilder _sb = new StringBuilder();

        /// <summary>
        /// Greedy groups capture up to the last delimiter that still lets the rest match: "Type=A,
        /// Channel=5, ID=7, Status=03" yields Type "A", Channel "5", ID "7" and Status "03".
        /// </summary>
        private readonly Regex _rx = new Regex("Type=(?<Type>.+),.*Channel=(?<Channel>.+),.*ID=(?<ID>.+),.*Status=(?<Status>.+)");

        private bool _isFenmeroAllow;

        private int _currentPosition;
        #endregion

        public string GetPluginType()
        {
            return "PSIPlugin";
        }

        public string GetFullDescription()
        {
            return "PSIPlugin";
        }

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
          
            // With no subscriber the whole chunk is ignored, so its bytes never reach the line
            // buffer.
            if (OnDataReady == null) return;

            try
            {
          
                const char CHECK_BYTE = (char)0;
                

                for( int i = 0; i < data.Length; ++i)
                {
                 
                    // NUL bytes are dropped and neither end nor extend a line.
                    if (data[i] == CHECK_BYTE) continue;
                    //если начало или конец новой строки, то отправляем временной штамп и пришедшую информацию
                    //иначе, просто добавляем в конец текущей строки
                    if( data[i] == 13 || data[i] == 10)
                    {
                        var rawData = _sb.ToString();
                        // The buffer is cleared whether or not the line matched or its event could
                        // be made, so unmatched or failed lines are discarded.
                        _sb.Clear();
                        // A CR LF pair ends the line at CR, so LF finds an empty buffer and is
                        // skipped here.
                        if(String.IsNullOrEmpty(rawData))continue;

                        var match = _rx.Match(rawData);
                        //если регулярное выражение нашло совпадение, то отправляем событие с данными о PSI
                        if(match.Success)
                        {
                            // UTC time of parsing, formatted to milliseconds.
                            var timestamp = DateTime.UtcNow;
                            var dict = new Dictionary<string, string>
                                {
                                    {TRANSACTION_TIMESTAMP, timestamp.ToString("yyyy-MM-ddTHH:mm:ss.fff")}
                                };

                            dict["Type"] = match.Groups["Type"].Value.Trim();
                            dict["Channel"] = match.Groups["Channel"].Value.Trim();
                            dict["ID"] = match.Groups["ID"].Value.Trim();
                            dict["Status"] = match.Groups["Status"].Value.Trim();
                            // Status "03" gives FunctionNumber "1"; any other status, such as
                            // "04", gives "2".
                            dict[FUNCTION_NUMBER] = dict["Status"] == "03"
                                                        ? FUNCTION_NUMBER_START_RECORD
                                                        : FUNCTION_NUMBER_STOP_RECORD;
                            // Each dictionary entry becomes a child element named by its key.
                            var psiEvent = new XElement(TRANSACTION_BLOCK,
                        dict.Select(kv => new XElement(kv.Key, kv.Value)));
                            var doc = new XmlDocument();
                            // Serialising and reloading turns the XElement into an XmlDocument.
                            doc.LoadXml(psiEvent.ToString());
                            var channel = dict["Channel"];

                            OnDataReady(this, new DataReadyEventArgs(channel, doc));

                        }
                   }
                   else
                   {
                       // Convert.ToChar maps each byte to the character with the same code, so
                       // every byte is read as one character.
                       _sb.Append(Convert.ToChar(data[i]));   
                   }
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, so the rest of this chunk is not processed.
                CSU.Call(this, OnPosError, new PosErrorEventArgs(e));   
            }
        }

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        public event EventHandler<ResponseEventArgs> OnResponse;

        public event EventHandler<PosErrorEventArgs> OnPosError;
   }
}
