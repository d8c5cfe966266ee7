/*
 * Header of a store point event, read from and written to XML attributes. Each value lives in a
 * public double-underscore field that XmlSerializer maps to an attribute. The matching property
 * wraps that field for code and is marked XmlIgnore, so the attribute is not emitted twice.
 * EventConverter reads these properties to build the POS XML.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace RetalixPlugin
{
   /// <remarks/>
   [System.SerializableAttribute()]
   [System.Xml.Serialization.XmlTypeAttribute("EventHeader")]
   public class EventHeader
   {
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Terminal", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Terminal;
      /// <summary>
      /// Plain pass-through: setting Terminal changes __Terminal, so the two always hold the same
      /// value.
      /// </summary>
      [XmlIgnore()]
      public string Terminal
      {
         get
         {
            return __Terminal;
         }
         set
         {
            __Terminal = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Operator", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Operator;
      /// <summary>
      /// EventConverter copies Operator into the Operator element.
      /// </summary>
      [XmlIgnore()]
      public string Operator
      {
         get
         {
            return __Operator;
         }
         set
         {
            __Operator = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Authorizer", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Authorizer;
      /// <summary>
      /// No validation happens here; whatever string is set is passed on to the Authorizer element.
      /// </summary>
      [XmlIgnore()]
      public string Authorizer
      {
         get
         {
            return __Authorizer;
         }
         set
         {
            __Authorizer = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="TimeStamp", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __TimeStamp;
      /// <summary>
      /// TimeStamp stays a raw string, so neither this class nor EventConverter parses or checks
      /// its format.
      /// </summary>
      [XmlIgnore()]
      public string TimeStamp
      {
         get
         {
            return __TimeStamp;
         }
         set
         {
            __TimeStamp = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="TransactionType", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __TransactionType;
      /// <summary>
      /// Serialised as the TransactionType attribute but emitted by EventConverter as
      /// FunctionNumber.
      /// </summary>
      [XmlIgnore()]
      public string TransactionType
      {
         get
         {
            return __TransactionType;
         }
         set
         {
            __TransactionType = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Status", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Status;
      /// <summary>
      /// Status goes unchanged into the Status element.
      /// </summary>
      [XmlIgnore()]
      public string Status
      {
         get
         {
            return __Status;
         }
         set
         {
            __Status = value;
         }
      }
   }
}
