/*
 * Root object of a StorePoint-PositiveEvent XML document, holding repeated EventHeader and Params
 * elements. XmlSerializer fills the double-underscore collection fields, while code uses the
 * wrapping properties, which create empty collections on first access. EventConverter.ToPosXml
 * reads header 0 and Params group 0 from it.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace RetalixPlugin
{
   /// <remarks/>
   [System.Xml.Serialization.XmlRootAttribute("StorePoint-PositiveEvent", IsNullable=false)]
   [System.SerializableAttribute()]
   public class StorePoint_PositiveEvent
   {
      
      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("EventHeader", typeof(EventHeader))]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public EventHeaderCollection __EventHeaderCollection;
      [XmlIgnore()]
      public EventHeaderCollection EventHeaderCollection
      {
         get
         {
            // With no EventHeader elements the field stays null until read here; the resulting
            // empty list makes index 0 throw in EventConverter.
            if (__EventHeaderCollection == null)
               __EventHeaderCollection = new EventHeaderCollection();
            return __EventHeaderCollection;
         }
         set
         {
            __EventHeaderCollection = value;
         }
      }
      
      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("Params", typeof(Params))]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public ParamsCollection __ParamsCollection;
      [XmlIgnore()]
      public ParamsCollection ParamsCollection
      {
         get
         {
            // An empty list here makes EventConverter emit no Param_ elements.
            if (__ParamsCollection == null)
               __ParamsCollection = new ParamsCollection();
            return __ParamsCollection;
         }
         set
         {
            __ParamsCollection = value;
         }
      }
   }
}
