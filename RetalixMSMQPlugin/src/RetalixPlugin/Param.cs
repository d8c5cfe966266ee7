/*
 * Name-value pair serialised as Name and Value XML attributes through public double-underscore
 * fields, with XmlIgnore properties wrapping them for code.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace RetalixPlugin
{
   /// <remarks/>
   [System.SerializableAttribute()]
   [System.Xml.Serialization.XmlTypeAttribute("Param")]
   public class Param
   {
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Name;
      /// <summary>
      /// EventConverter turns Name into an element name, so it must be non-null and, once spaces
      /// become underscores, valid in XML.
      /// </summary>
      [XmlIgnore()]
      public string Name
      {
         get
         {
            return __Name;
         }
         set
         {
            __Name = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Value", DataType="string")]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public string __Value;
      /// <summary>
      /// Value becomes the converted element's text unchanged.
      /// </summary>
      [XmlIgnore()]
      public string Value
      {
         get
         {
            return __Value;
         }
         set
         {
            __Value = value;
         }
      }
   }
}
