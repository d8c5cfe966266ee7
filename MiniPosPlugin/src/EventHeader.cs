/*
 * Holds the fixed header fields of one MiniPos event. EventParser.ParseHeader fills them in wire
 * order, and the plugin copies each one into its own XML element. It is a plain mutable holder
 * with no checks of its own, and ParseHeader sets EventType and FunctionNumber to the same parsed
 * code.
 */
using System;

namespace MiniPosPlugin
{
  public class EventHeader
  {
    private int _eventType;
    private int _functionNumber;
    private DateTime _time;
    /// <summary>
    /// Besides having its own XML element, PosId becomes the key of the pair the plugin returns for
    /// the event.
    /// </summary>
    private string _posId;
    private int _cashierId;
    private string _cashierName;
    private int _documentType;
    private int _documentId;

    public int EventType
    {
      get
      {
        return _eventType;
      }
      set
      {
        _eventType = value;
      }
    }

    public int FunctionNumber
    {
      get
      {
        return _functionNumber;
      }
      set
      {
        _functionNumber = value;
      }
    }

    public DateTime Time
    {
      get
      {
        return _time;
      }
      set
      {
        _time = value;
      }
    }

    public string PosId
    {
      get
      {
        return _posId;
      }
      set
      {
        _posId = value;
      }
    }

    public int CashierId
    {
      get
      {
        return _cashierId;
      }
      set
      {
        _cashierId = value;
      }
    }

    public string CashierName
    {
      get
      {
        return _cashierName;
      }
      set
      {
        _cashierName = value;
      }
    }

    public int DocumentType
    {
      get
      {
        return _documentType;
      }
      set
      {
        _documentType = value;
      }
    }

    public int DocumentId
    {
      get
      {
        return _documentId;
      }
      set
      {
        _documentId = value;
      }
    }
  }
}
