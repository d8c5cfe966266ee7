/*
 * Splits the text of one MiniPos event into ';'-terminated fields and turns the leading ones into
 * an EventHeader. FindNextPart is the single tokenizer: it consumes one field and returns the
 * rest. ParseHeader and the plugin's parameter readers call it in a chain, each step passing on
 * the remainder the previous step returned. The plugin uses EVENT_START and EVENT_END to frame
 * events in its stream buffer.
 */
using System;
using System.Collections.Generic;

namespace MiniPosPlugin
{
  /// <summary>
  /// Парсер входных данных сообщения
  /// </summary>
  public static class EventParser
  {
    /// <summary>
    /// Разделитель частей события
    /// </summary>
    public const char EVENT_PART_DIVIDER = ';'; // MiniPOS partition separator

    /// <summary>
    /// Формат времени поума
    /// </summary>
    public const string DATE_TIME_FORMAT = "yyyyMMddHHmmss";

    /// <summary>
    /// Строка начала события
    /// </summary>
    public const string EVENT_START = "SVC1;";

    /// <summary>
    /// Символ окончания события
    /// </summary>
    public const char EVENT_END = (char)0x0A;

    /// <summary>
    /// Reads seven fields in order: event code, timestamp, POS id, cashier id, cashier name,
    /// document type and document id. At the first missing or invalid field it stops, leaves header
    /// null and returns the rest of the line. On success the returned text starts at the first
    /// field after the document id. Every field, the document id included, must end with ';',
    /// because an unterminated field comes back as null and fails its check.
    /// </summary>
    public static string ParseHeader(string eventLine, out EventHeader header)
    {
      header = null;
      EventHeader resultHeader = new EventHeader();

      // Код операции/Код события. Обязательный параметр.
      string eventPart;
      eventLine = FindNextPart(eventLine, out eventPart);

      int eventTypeInt;
      if (Int32.TryParse(eventPart, out eventTypeInt))
      {
        resultHeader.EventType = eventTypeInt;
        resultHeader.FunctionNumber = eventTypeInt;
      }
      else
      {
        return eventLine;
      }

      // Дата. Обязательный параметр
      eventLine = FindNextPart(eventLine, out eventPart);
      DateTime dateTimeParse;
      // The stamp must be exactly 14 digits, year through second, and it is taken as local time.
      if (
          DateTime.TryParseExact(
              eventPart,
              DATE_TIME_FORMAT,
              System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat,
              System.Globalization.DateTimeStyles.AssumeLocal,
              out dateTimeParse)
          )
      {
        resultHeader.Time = dateTimeParse;
      }
      else
      {
        return eventLine;
      }

      // Код кассового узла. Обязательный параметр.
      eventLine = FindNextPart(eventLine, out eventPart);
      if (!String.IsNullOrEmpty(eventPart))
        resultHeader.PosId = eventPart;
      else
      {
        return eventLine;
      }

      // Код кассира. Обязательный параметр
      eventLine = FindNextPart(eventLine, out eventPart);
      int cashierId;
      if (Int32.TryParse(eventPart, out cashierId))
        resultHeader.CashierId = cashierId;
      else
      {
        return eventLine;
      }

      // Имя кассира. Обязательный параметр.
      eventLine = FindNextPart(eventLine, out eventPart);
      if (!String.IsNullOrEmpty(eventPart))
        resultHeader.CashierName = eventPart;
      else
      {
        return eventLine;
      }

      // Тип документа. Обязательный параметр.
      eventLine = FindNextPart(eventLine, out eventPart);
      int docType;
      if (Int32.TryParse(eventPart, out docType))
        resultHeader.DocumentType = docType;
      else
      {
        return eventLine;
      }

      // Код документа. Обязательный параметр.
      eventLine = FindNextPart(eventLine, out eventPart);
      int docId;
      if (Int32.TryParse(eventPart, out docId))
        resultHeader.DocumentId = docId;
      else
      {
        return eventLine;
      }

      header = resultHeader;
      return eventLine;
    }

    public static string FindNextPart(string eventLine, out string eventPart)
    {
      if (eventLine != null)
      {
        int indexOf = eventLine.IndexOf(EVENT_PART_DIVIDER);

        if (indexOf != -1)
        {
          eventPart = eventLine.Substring(startIndex: 0, length: indexOf);
          // Only double quotes at the very ends are removed, and a ';' inside quotes still splits
          // the field; for example "\"ABC\";5;" yields ABC with remainder "5;".
          eventPart = eventPart.Trim('"');
          return eventLine.Remove(startIndex: 0, count: indexOf + 1);
        }
      }

      // With no divider or a null line, the part is null and the line is returned untouched, which
      // callers treat as a missing field.
      eventPart = null;
      return eventLine;
    }

  }
}
