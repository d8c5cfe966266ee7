/*
 * Receives framed serial data from a fuel-station controller, reassembles each frame, acknowledges
 * it and turns its fixed-width text blocks into XML transaction documents raised through
 * OnDataReady. ProcessData is the entry point: an ENQ byte switches it into buffering, and every
 * later chunk goes to addDataToBuffer until a frame ending in DLE ETX plus two trailing bytes has
 * arrived. That frame is decoded from code page 1251, stripped of its control bytes, and split by
 * parseString and parseEvent into named fields in _packet, which sendXml then maps onto an
 * SBPackets template. Link replies go out through OnResponse and problems through OnPosError,
 * while _chequeStarted carries across frames so a cheque-start document precedes the first
 * ordinary article.
 */
using ForwardContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;

namespace ScheidtBachmannPlugin
{
	class PosPlugin2 : IPosPlugin2
	{
        /// <summary>
        /// Raw bytes of the frame being assembled, starting with DLE STX; it is cleared after every
        /// complete frame and on a bad start.
        /// </summary>
        private List<byte> _buffer = new List<byte>();
        /// <summary>
        /// True from an ENQ until a frame is accepted or rejected at its start, and while true
        /// ProcessData hands all incoming data to addDataToBuffer.
        /// </summary>
        private bool _fillingBuffer = false;
        /// <summary>
        /// Fields of the current frame keyed by block number ("01" to "04", value "true" or
        /// "false") and by the SBConsts field names; an empty dictionary means the frame was
        /// rejected.
        /// </summary>
        private Dictionary<string, string> _packet = new Dictionary<string, string>();
        /// <summary>
        /// Set when the cheque-start document has been raised, and reset only by a zero-quantity
        /// positive-amount sale block, so the start document goes out once per cheque.
        /// </summary>
        private bool _chequeStarted = false;

        /// <summary>
        /// Appends a chunk and, once the frame is complete, acknowledges it, parses it and raises
        /// the XML, so a frame may arrive split over any number of calls.
        /// </summary>
        private void addDataToBuffer(byte[] data)
        {
            _buffer.AddRange(data);

            // The first byte must be DLE and the second, once present, STX; after a bad start the
            // buffer is empty, so the completion check below cannot fire.
            if (_buffer[0] != SBConsts.DLE || (_buffer.Count > 1 && _buffer[1] != SBConsts.STX))
            {
                _buffer.Clear();
                _fillingBuffer = false;
                onError("Invalid packet start");
            }

            // A frame counts as complete when DLE and ETX sit fourth and third from the end,
            // leaving exactly two bytes after them; six bytes is the smallest frame, DLE STX DLE
            // ETX plus those two.
            if (
                _buffer.Count >= 6 && 
                _buffer[_buffer.Count - 4] == SBConsts.DLE && _buffer[_buffer.Count - 3] == SBConsts.ETX)
            {
                bool checkSumCorrect = validateCheckSum(_buffer.ToArray());
                if (checkSumCorrect)
                {
                    // Conversion from 1251 to Unicode
                    Encoding source = Encoding.GetEncoding(1251);
                    byte[] sourceBytes = _buffer.ToArray();
                    // Code page 1251 is single-byte, so each frame byte becomes one character and
                    // the offsets below match the byte positions.
                    byte[] destBytes = Encoding.Convert(source, Encoding.Unicode, sourceBytes);
                    string ucs2 = Encoding.Unicode.GetString(destBytes);

                    // Drops the leading DLE STX (two characters) and the trailing DLE ETX and two
                    // final bytes (four characters); a 30-byte frame leaves the 24 characters
                    // starting at index 2.
                    ucs2 = ucs2.Substring(2, ucs2.Length - 6);
                    _buffer.Clear();
                    _fillingBuffer = false;
                    // The frame is acknowledged with DLE followed by ASCII '1' before it is
                    // parsed, so a parse error still leaves it acknowledged.
                    response(new byte[] { SBConsts.DLE, SBConsts.B1 });
                    parseString(ucs2);
                    if (_packet.Count > 0)
                    {
                        sendXml();
                    }
                }
                else
                {
                    // On NAK _fillingBuffer stays true, so a resent frame is buffered again
                    // without a new ENQ.
                    response(new byte[] { SBConsts.NAK });
                }

                _buffer.Clear();
            }
        }

        private bool validateCheckSum(byte[] data)
        {
            return true;
        }

        /// <summary>
        /// Reorders a ddMMyyyy date and an HHmmss time into yyyy-MM-ddTHH:mm:ss.000, taking fixed
        /// offsets, so both inputs need at least 8 and 6 characters.
        /// </summary>
        private string ts(string date, string time)
        {
            return string.Format("{0}-{1}-{2}T{3}:{4}:{5}.000", 
            date.Substring(4, 4), 
            date.Substring(2, 2),
            date.Substring(0, 2),
            time.Substring(0, 2),
            time.Substring(2, 2),
            time.Substring(4, 2));
        }

        /// <summary>
        /// Blocks are checked in order 02, 03, 04, and a later match replaces the template chosen
        /// earlier, so a frame with both 02 and 03 yields only the article document.
        /// </summary>
        private void sendXml()
        {
            string packet = string.Empty;
            string fuelingPointNo = string.Empty;

            // Packet 1 is required to be here:
            if (_packet["01"] != "true")
            {
                // The block flags always exist because parseString seeds them, so these lookups
                // never miss; field keys such as Status exist only if their block was parsed.
                onError("01 data block is missing");
                return;
            }
            // Packet 02 {Fueling Begin/End/Free}
            if (_packet["02"] == "true")
            {
                // For the 02 block the device number passed with the event is the fuelling point;
                // the 03 and 04 blocks use POSNr instead.
                fuelingPointNo = _packet["FuellingPointNo"];
                switch(_packet["Status"])
                {
                    case "01":
                        packet = string.Format(SBPackets.Function4,
                            _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["FuellingPointNo"]);
                            break;
                    case "02":
                        packet = string.Format(SBPackets.Function5,
                            _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["FuellingPointNo"]);
                            break;
                    case "03":
                        packet = string.Format(SBPackets.Function6,
                            _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["FuellingPointNo"]);
                        break;
                    default:
                        // An unknown status leaves packet empty, so nothing is raised for this
                        // block unless a later one sets a template.
                        onError("Unknown fueling status: " + _packet["Status"]);
                        break;
                }
            }

            // Packet 03 {Articles}
            if (_packet["03"] == "true")
            {
                fuelingPointNo = _packet["POSNr"];
                // Quantity and amount are parsed with Russian culture, so a comma is the decimal
                // separator; a zero quantity selects the sale-block or return templates by the
                // sign of the amount.
                if (Double.Parse(_packet["Quantity"], new CultureInfo("Ru-ru")) == 0)
                {
                    if (Double.Parse(_packet["Amount"], new CultureInfo("Ru-ru")) > 0)
                    {
						// Продажа
                        packet = string.Format(SBPackets.Function2,
                            _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["POSNr"], _packet["SequenceNo"], _packet["ReceiptNo"],
                            _packet["ArticleID"], _packet["ArticleClassID"], _packet["Amount"], _packet["Text"], _packet["SpecialText"]);
						// A sale block closes the current cheque, so the next ordinary article
						// raises a fresh cheque-start document.
						_chequeStarted = false;
                    }
                    else
                    {
						// Возврат
                        packet = string.Format(SBPackets.Function3,
                            _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["POSNr"], _packet["SequenceNo"], _packet["ReceiptNo"],
                            _packet["ArticleID"], _packet["ArticleClassID"], _packet["Amount"], _packet["Text"], _packet["SpecialText"]);
                    }
                }
                else
                {
					// Обычная продажа или сторно
                    if (_packet["04"] == "true" && _packet["SpecialText"] == "Сторно")
                    {
                        // A reversal needs both an 04 block and SpecialText exactly equal to
                        // "Сторно"; otherwise the article is a normal registration.
                        packet = SBPackets.Function7;
                    }
                    else
                    {
                        packet = SBPackets.Function1;

						// The cheque-start document is raised immediately, before the article
						// document built below, so listeners see it first.
						if (_chequeStarted == false)
						{
							// Открытие чека
							XmlDocument cheque = new XmlDocument();
							cheque.LoadXml(SBPackets.Function20);
							if (OnDataReady != null)
							{
								OnDataReady(this, new DataReadyEventArgs(fuelingPointNo, cheque));
							}
							_chequeStarted = true;
						}
                    }
                    // Function1 and Function7 share the same eleven placeholders, so one Format
                    // call fills whichever template was chosen.
                    packet = string.Format(packet,
                        _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["POSNr"], _packet["SequenceNo"], _packet["ReceiptNo"],
                        _packet["ArticleID"], _packet["ArticleClassID"], _packet["Amount"], _packet["Quantity"], _packet["FuellingPointNo"], _packet["Text"]);
                }
            }

            // Packet 04 {Special}
            // Packet 02 is also Ok, if service manager opens/closes shift.
            if (_packet["04"] == "true" && _packet["03"] != "true")
            {
                // The 04 branch runs only when there is no 03 block, so a 04 block paired with an
                // article only influences the reversal check.
                fuelingPointNo = _packet["POSNr"];
                int function;
                string descr;
                if (_packet["SpecialText"] == "Смена закрыта")
                {
                    function = 8;
                    descr = "Смена закрыта";
                }
                else if (_packet["SpecialText"] == "Смена открыта")
                {
                    function = 9;
                    descr = "Смена открыта";
                }
                else if (_packet["SpecialText"] == "Новая смена начата")
                {
                    function = 10;
                    descr = "Новая смена начата";
                }
                else
                {
                    function = 11;
                    descr = "Дополнительная информация";
                }
                // Known shift texts map to functions 8, 9 and 10; any other text gives function
                // 11, the only case that copies SpecialText into the output.
                packet = string.Format(SBPackets.FunctionX, function, descr,
                     _packet["TransmissionNo"], ts(_packet["Date"], _packet["Time"]), _packet["POSNr"], function == 11 ? _packet["SpecialText"] : string.Empty);
            }

            // An empty template means no block produced a document, for example a frame holding
            // only the 01 block.
            if (packet.Length == 0)
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(packet);
            if (OnDataReady != null)
            {
                OnDataReady(this, new DataReadyEventArgs(fuelingPointNo, doc));
            }
        }

        /// <summary>
        /// Splits the payload into blocks of a two-character number, a three-digit size and data,
        /// where the size counts the five header characters too.
        /// </summary>
        private void parseString(string data)
        {
            _packet.Clear();
            _packet["01"] = "false";
            _packet["02"] = "false";
            _packet["03"] = "false";
            _packet["04"] = "false";
            // SpecialText is seeded because the sale and return templates read it even when no 04
            // block was present.
            _packet[SBConsts.SPECIAL_TEXT] = string.Empty;
            while (data.Length != 0)
            {
                int size;
                // A block is rejected if its header is short, its size is not a number, below the
                // header length or longer than the text left; e.g. "01023..." needs at least 23
                // characters.
                if (data.Length < 5 || !int.TryParse(data.Substring(2, 3), out size) || size < 5 || size > data.Length)
                {
                    onError("Invalid string block: " + data);
                    _packet.Clear();
                    return;
                }
                string number = data.Substring(0, 2);
                parseEvent(number, size, data.Substring(5, size - 5));
                // parseEvent empties _packet when a block is too short, which ends parsing and
                // makes the caller skip sendXml.
                if (_packet.Count == 0)
                {
                    return;
                }
                // Advances past the whole block, header included, to the next block.
                data = data.Substring(size); 
            }
        }

        /// <summary>
        /// The minimum sizes are the header plus the fixed field widths read below: 01 is
        /// 5+4+8+6=23, 02 is 5+2+2=9, 03 is 5+74=79 and 04 is 5+4+50=59.
        /// </summary>
        private void parseEvent(string number, int size, string data)
        {
            // The flag is set before the size check and for any number, so an unrecognised block
            // is marked present but its data is ignored.
            _packet[number] = "true";
            if (number == "01")
            {
                if (size < 23)
                {
                    onError("Invalid 01 block size: " + size);
                    _packet.Clear();
                    return;
                }
                addNameValue(SBConsts.TRANSMISSION_NO, ref data, 4);
                addNameValue(SBConsts.DATE, ref data, 8);
                addNameValue(SBConsts.TIME, ref data, 6);
            }
            if (number == "02")
            {
                if (size < 9)
                {
                    onError("Invalid 02 block size: " + size);
                    _packet.Clear();
                    return;
                }
                // The 02 and 03 blocks both write FuellingPointNo, so when both occur the later
                // block's value wins.
                addNameValue(SBConsts.FUELLING_POINT_NO, ref data, 2);
                addNameValue(SBConsts.STATUS, ref data, 2);
            }
            if (number == "03")
            {
                if (size < 79)
                {
                    onError("Invalid 03 block size: " + size);
                    _packet.Clear();
                    return;
                }
                addNameValue(SBConsts.POSNR, ref data, 4);
                addNameValue(SBConsts.SEQUENCE_NO, ref data, 9);
                addNameValue(SBConsts.RECEIPT_NO, ref data, 5);
                addNameValue(SBConsts.ARTICLE_ID, ref data, 8);
                addNameValue(SBConsts.ARTICLE_CLASS_ID, ref data, 4);
                addNameValue(SBConsts.AMOUNT, ref data, 12);
                addNameValue(SBConsts.QUANTITY, ref data, 12);
                addNameValue(SBConsts.FUELLING_POINT_NO, ref data, 2);
                addNameValue(SBConsts.TEXT, ref data, 18);
            }
            if (number == "04")
            {
                if (size < 59)
                {
                    onError("Invalid 04 block size: " + size);
                    _packet.Clear();
                    return;
                }
                addNameValue(SBConsts.POSNR, ref data, 4);
                addNameValue(SBConsts.SPECIAL_TEXT, ref data, 50);
            }
        }

        // Removal of null characters
        // Replacement to XML-format
        private void addNameValue(string name, ref string value, int length)
        {
            // Takes the next fixed-width field, removes NUL padding and XML-escapes it through
            // InnerText and InnerXml, so "&" is stored as "&amp;" and the value can be pasted into
            // a template.
            string val = value.Substring(0, length).Replace("\0", "");
            XmlDocument doc = new XmlDocument();
            XmlElement el = doc.CreateElement("value");
            el.InnerText = val;
            _packet[name] = el.InnerXml;
            // The field is consumed from the caller's string, so the addNameValue calls must
            // follow the field order of the block.
            value = value.Substring(length);
        }

        private void response(byte[] data)
        {
            if (OnResponse != null)
            {
                OnResponse(this, new ResponseEventArgs(data));
            }
        }

        #region IPosPlugin2 Members

        /// <summary>
        /// When not buffering, a chunk is judged by its last byte only: ENQ starts a frame, EOT is
        /// ignored, and anything else is reported as an error.
        /// </summary>
        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            if (_fillingBuffer)
            {
                addDataToBuffer(data);
                return;
            }

            if (data[data.Length - 1] == SBConsts.ENQ)
            {
                _fillingBuffer = true;
                // ENQ is answered with DLE followed by ASCII '0', and buffering begins with the
                // next chunk.
                response(new byte[] { SBConsts.DLE, SBConsts.B0 });
                return;
            }

            // End of buffer
            if (data[data.Length - 1] == SBConsts.EOT)
            {
                return;
            }

            string str = string.Empty;
            foreach (byte by in data)
            {
                // Each byte is written as unpadded hex followed by a space, so 0x05 appears as "5
                // ".
                str += string.Format("{0:X} ", by);
            }
            onError("Unknown byte sequence: " + str);
        }

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        public event EventHandler<ResponseEventArgs> OnResponse;

        public event EventHandler<PosErrorEventArgs> OnPosError;
        /// <summary>
        /// Errors are wrapped in an Exception and only reported through the event; nothing is
        /// thrown to the caller.
        /// </summary>
        private void onError(string description)
        {
            if (OnPosError != null)
            {
                OnPosError(this, new PosErrorEventArgs(new Exception(description)));
            }
        }

        #endregion

        #region IBasePosPlugin Members

        public string GetPluginType()
        {
            return "ScheidtBachmann";
        }

        public string GetFullDescription()
        {
            return "Implementation of the ScheidtBachmann protocol (ISO 1745)";
        }

        #endregion
    }
}
