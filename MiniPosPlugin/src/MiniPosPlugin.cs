/*
 * Receives raw byte chunks from a POS stream, buffers them across calls, and turns each complete
 * event into an XmlDocument keyed by POS id. Translate decodes the chunk and appends it to the
 * buffer. parseBufferedData cuts out each event ending in 0x0A, strips the "SVC1;" prefix and has
 * EventParser read the header. It then reads the event-specific fields through addNextParams in
 * the order the event code dictates. Finally, getXML lays out the header and fields as elements.
 * The buffer and resume index are instance state, so a partial event waits in the instance until a
 * later chunk completes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ForwardContracts;
using System.Xml;

namespace MiniPosPlugin
{
  public class MiniPosPlugin : IPosPlugin, IBasePosPlugin
  {
    /// <summary>
    /// The limit is in characters. Once the buffer grows beyond it, the whole buffer, any partial
    /// event included, is dropped before the next chunk is added.
    /// </summary>
    private const int MAX_BUFFER_SIZE = 1024000;

    private string _inputDataBuffer = string.Empty;
    /// <summary>
    /// Position where the next search for the event terminator begins. It is kept between calls so
    /// a partial event is not rescanned from the start.
    /// </summary>
    private int _lastAnalyzedIndexInBuffer;

    public string GetFullDescription()
    {
      return "Implementation of the MiniPos protocol V.1";
    }

    public string GetPluginType()
    {
      return "MiniPosPlugin";
    }

    public IReturnType Translate(object in_Val, ref List<KeyValuePair<string, object>> out_Val)
    {
      string inputData;
      try
      {
        // `in_Val as byte[]` yields null for any other type, and GetString then throws, so
        // non-byte input is reported as IncorrectEncoding just like a decoding failure.
        // Encoding.Default depends on the machine's settings.
        inputData = Encoding.Default.GetString(in_Val as byte[]);
      }
      catch (Exception)
      {
        return new MiniPosReturnType(ErrorType.IncorrectEncoding, in_Val);
      }

      // The index is cleared too, because a start index beyond the new empty buffer would make
      // IndexOf throw.
      if (_inputDataBuffer.Length > MAX_BUFFER_SIZE)
      {
        _inputDataBuffer = string.Empty;
        _lastAnalyzedIndexInBuffer = 0;
      }

      // For an empty chunk, out_Val is left as the caller passed it. Otherwise it is replaced by
      // the list of events completed by this chunk, which may be empty.
      if (!string.IsNullOrEmpty(inputData))
      {
        _inputDataBuffer += inputData;

        var parseResult = parseBufferedData(out out_Val);

        return new MiniPosReturnType(parseResult, in_Val);
      }
      return new MiniPosReturnType(ErrorType.NoError, in_Val);
    }

    /// <summary>
    /// Handlers are accepted and dropped, so no subscriber is ever stored or called.
    /// </summary>
    public event EventHandler<PosErrorEventArgs> OnPosError
    {
      add
      {
      }
      remove
      {
      }
    }

    /// <summary>
    /// Processes every complete event in the buffer. At the first event whose header fails, it
    /// returns WrongHeader and leaves later events in the buffer for the next call; events parsed
    /// before that failure stay in results. Lines that do not start with "SVC1;" are discarded
    /// without error.
    /// </summary>
    private ErrorType parseBufferedData(out List<KeyValuePair<string, object>> results)
    {
      results = new List<KeyValuePair<string, object>>();

      int eventEndIndex = -1;
      while ((eventEndIndex = _inputDataBuffer.IndexOf
          (EventParser.EVENT_END, _lastAnalyzedIndexInBuffer)) != -1)
      {
        string eventData = _inputDataBuffer.Substring(startIndex: 0, length: eventEndIndex);
        // The event and its terminator are removed before parsing, so a failed or skipped event is
        // never seen again. The search then restarts at 0 on the shortened buffer.
        _inputDataBuffer = _inputDataBuffer.Remove(startIndex: 0, count: eventEndIndex + 1);
        _lastAnalyzedIndexInBuffer = 0;
        if (eventData.IndexOf(EventParser.EVENT_START) == 0)
        {
          eventData = eventData.Remove(startIndex: 0, count: EventParser.EVENT_START.Length);

          EventHeader eventHeader;
          eventData = EventParser.ParseHeader(eventData, out eventHeader);

          if (eventHeader != null)
          {
            var paramValueCollection = new Dictionary<string, string>();

            // The code read first in the header decides which fields follow and in what order. A
            // code with no case still yields an XML record holding only the header. Fields absent
            // from the line are stored with a null value.
            switch (eventHeader.EventType)
            {
              #region 01 Регистрация "Новая операция"

              case 1:
                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 02 Регистрация "Продажа с предварительной регистрацией", 03 Регистрация "Продажа", 04 Регистрация "Сторно", 05 Регистрация "Предварительная регистрация возврата", 06 Регистрация "Возврат"

              case 2:
              case 3:
              case 4:
              case 5:
              case 6:
                eventData = parseItemParams(eventData, paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 7 - Регистрация "Скидка", 8 - Регистрация "Отмена скидки",

              case 7:
              case 8:
                eventData = parseItemParams(eventData, paramValueCollection);

                eventData = addNextParams(eventData, "AdjustInputKind", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustType", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustValue", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustAmount", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 9 - Клубная скидка (начисление), 10 - Клубная скидка (списание)

              case 9:
              case 10:
                eventData = addNextParams(eventData, "AdjustInputKind", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustType", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustValue", paramValueCollection);

                eventData = addNextParams(eventData, "AdjustAmount", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 11 - Регистрация "Идентификация клиента" (регистрация в качестве клиента), 12 - Регистрация "Отмена идентификации клиента" (отмена регистрации в качестве клиента)

              case 11:
                eventData = addNextParams(eventData, "PersonInputKind", paramValueCollection);

                eventData = addNextParams(eventData, "CustomerId", paramValueCollection);

                eventData = addNextParams(eventData, "CustomerName", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;
              case 12:
                eventData = addNextParams(eventData, "CustomerId", paramValueCollection);

                eventData = addNextParams(eventData, "CustomerName", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 13 - Регистрация "Полный расчет" (закрытие документа)

              case 13:
                eventData = addNextParams(eventData, "PaymentType", paramValueCollection);

                eventData = addNextParams(eventData, "Amount", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                // Change is Amount minus Total, e.g. Amount "100.00" and Total "87.50" give 12.50.
                // If either value is missing or unparsable, Payback is 0.
                decimal amount;
                decimal total;
                decimal payback = 0;

                System.Globalization.NumberFormatInfo numberFormatterInfo = System.Globalization.NumberFormatInfo.InvariantInfo;
                // AllowDecimalPoint alone rejects signs and thousands separators, so "1,000.00" or
                // "-5" fails and Payback stays 0. With the invariant format, the decimal separator
                // is '.'. Payback is negative when Amount is below Total.
                if (
                    Decimal.TryParse(
                        paramValueCollection["Amount"],
                        System.Globalization.NumberStyles.AllowDecimalPoint,
                        numberFormatterInfo,
                        out amount)
                    &&
                    Decimal.TryParse(
                        paramValueCollection["Total"],
                        System.Globalization.NumberStyles.AllowDecimalPoint,
                        numberFormatterInfo,
                        out total))
                  payback = amount - total;

                // Written through the indexer, so Payback is added as a new field after Total.
                paramValueCollection["Payback"] = payback.ToString(numberFormatterInfo);

                break;

              #endregion

              #region 14 - Регистрация "Частичный расчет" (закрытие документа)

              case 14:
                eventData = addNextParams(eventData, "PaymentType", paramValueCollection);

                eventData = addNextParams(eventData, "Amount", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 15 - Регистрация "Продажа бонусов", 16 - Регистрация "Бонусный возврат"

              case 15:
              case 16:
                eventData = addNextParams(eventData, "PaymentType", paramValueCollection);

                eventData = addNextParams(eventData, "Amount", paramValueCollection);

                eventData = addNextParams(eventData, "CardId", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 17 - Регистрация "Принудительное закрытие документа", 18 - Регистрация "Аннулирование всего документа", 20 - Регистрация "Исключение скидки из оборота", 21 - Регистрация "Исключение бонусов из оборота", 22 - Регистрация "Отмена исключения"

              case 17:
              case 18:
              case 20:
              case 21:
              case 22:
              // Code 27 takes the same single Total field as the codes listed in the region title.
              case 27:
                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion

              #region 19 - Регистрация "Распечатка X-отчета", 23 - Регистрация "Распечатка дневного отчета по кассиру"

              // Codes 19 and 23 differ only in that 19 reads a Total field ahead of the three ECR
              // fields.
              case 19:
                eventData = addNextParams(eventData, "Total", paramValueCollection);

                eventData = addNextParams(eventData, "EcrId", paramValueCollection);

                eventData = addNextParams(eventData, "EcrShiftId", paramValueCollection);

                eventData = addNextParams(eventData, "EcrDocId", paramValueCollection);

                break;
              case 23:
                eventData = addNextParams(eventData, "EcrId", paramValueCollection);

                eventData = addNextParams(eventData, "EcrShiftId", paramValueCollection);

                eventData = addNextParams(eventData, "EcrDocId", paramValueCollection);

                break;

              #endregion

              #region 24 - Выплата, 25 - Внесение

              case 24:
              case 25:
                eventData = addNextParams(eventData, "PaymentType", paramValueCollection);

                eventData = addNextParams(eventData, "Amount", paramValueCollection);

                // These codes carry no Total on the line, so Total is set to the Amount text,
                // which is null when Amount is missing.
                paramValueCollection["Total"] = paramValueCollection["Amount"];

                break;

              #endregion

              #region 26 - Запрос скидки(ответ по скидке) клиента

              case 26:
                eventData = addNextParams(eventData, "PersonInputKind", paramValueCollection);

                eventData = addNextParams(eventData, "Total", paramValueCollection);

                break;

              #endregion
            }

            // The pair's key is the POS id from the header and its value is the XmlDocument, so
            // several events from one chunk may share a key.
            results.Add(getXML(eventHeader, paramValueCollection));
          }
          else
          {
            return ErrorType.WrongHeader;
          }
        }
      }

      //	if the last query hasn't got 0x0A at the end we should analyze it again next time new data come
      _lastAnalyzedIndexInBuffer = _inputDataBuffer.Length - 1;
      // On an empty buffer, Length - 1 is -1, which IndexOf would reject as a start index, hence
      // the clamp to 0. For a leftover of 40 characters, the next search starts at 39, inside text
      // already scanned.
      if (_lastAnalyzedIndexInBuffer < 0) _lastAnalyzedIndexInBuffer = 0;
      return ErrorType.NoError;
    }

    /// <summary>
    /// Builds a TransactionBlock root with the eight header elements first. It then adds one
    /// element per field, in the dictionary's enumeration order, each named by its key, so field
    /// names have to be valid XML names. Time is written with DateTime.ToString, in the current
    /// culture's default format rather than the wire format.
    /// </summary>
    private KeyValuePair<string, object> getXML(EventHeader eventHeader, Dictionary<string, string> paramValueCollection)
    {
      XmlDocument eventDocument = new XmlDocument();
      XmlNode eventElement = eventDocument.AppendChild(eventDocument.CreateElement("TransactionBlock"));

      eventElement.AppendChild(eventDocument.CreateElement("FunctionNumber")).InnerText =
          eventHeader.FunctionNumber.ToString();
      eventElement.AppendChild(eventDocument.CreateElement("EventType")).InnerText =
          eventHeader.EventType.ToString();
      eventElement.AppendChild(eventDocument.CreateElement("DateTime")).InnerText =
          eventHeader.Time.ToString();
      eventElement.AppendChild(eventDocument.CreateElement("PosId")).InnerText =
          eventHeader.PosId;
      eventElement.AppendChild(eventDocument.CreateElement("CashierId")).InnerText =
          eventHeader.CashierId.ToString();
      eventElement.AppendChild(eventDocument.CreateElement("CashierName")).InnerText =
          eventHeader.CashierName;
      eventElement.AppendChild(eventDocument.CreateElement("DocType")).InnerText =
          eventHeader.DocumentType.ToString();
      eventElement.AppendChild(eventDocument.CreateElement("DocId")).InnerText =
          eventHeader.DocumentId.ToString();

      XmlElement element;
      XmlNode childNode;
      foreach (KeyValuePair<string, string> paramValuePair in paramValueCollection)
      {
        element = eventDocument.CreateElement(paramValuePair.Key);

        childNode = eventElement.AppendChild(element);
        childNode.InnerText = paramValuePair.Value;
      }

      return new KeyValuePair<string, object>(eventHeader.PosId, eventDocument);
    }

    /// <summary>
    /// Reads the nine item fields shared by codes 2 to 8 in fixed wire order and returns the unread
    /// remainder.
    /// </summary>
    private static string parseItemParams(string eventLine, IDictionary<string, string> paramValueCollection)
    {
      eventLine = addNextParams(eventLine, "ItemId", paramValueCollection);
      eventLine = addNextParams(eventLine, "Quantity", paramValueCollection);
      eventLine = addNextParams(eventLine, "QuantityInputKind", paramValueCollection);

      eventLine = addNextParams(eventLine, "ArticleId", paramValueCollection);
      eventLine = addNextParams(eventLine, "ArticleName", paramValueCollection);
      eventLine = addNextParams(eventLine, "ArticleBarCode", paramValueCollection);
      eventLine = addNextParams(eventLine, "ArticleInputKind", paramValueCollection);

      eventLine = addNextParams(eventLine, "UnitPrice", paramValueCollection);
      eventLine = addNextParams(eventLine, "Price", paramValueCollection);
      return eventLine;
    }

    /// <summary>
    /// Consumes exactly one field, storing a null value when none is left, and returns the
    /// remainder. With the Dictionary passed in here, Add throws on a name already present, so each
    /// name may be read at most once per event.
    /// </summary>
    private static string addNextParams(string eventLine, string paramName, IDictionary<string, string> paramValueCollection)
    {
      string eventPart;
      eventLine = EventParser.FindNextPart(eventLine, out eventPart);
      paramValueCollection.Add(paramName, eventPart);
      return eventLine;
    }

  }
}
