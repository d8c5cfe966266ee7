/*
 * A Dictionary that XmlSerializer can write and read as a Dictionary element holding one item
 * element per entry. Each item has a key child and a value child, serialized with an XmlSerializer
 * for TKey or TValue. WriteXml writes only the items, because the enclosing element is written by
 * the caller. ReadXml consumes the enclosing element as well.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Dictionary")]
public class XmlSerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, IXmlSerializable
{        
    #region IXmlSerializable Members

    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {                    
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        // An empty <Dictionary/> has no end tag, so once Read moves past it there is nothing left
        // to consume and the method returns.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
        {
            return;
        }

        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");

            reader.ReadStartElement("key");
            TKey key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement("value");
            TValue value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            // Add keeps any entries already in the dictionary and throws on a key repeated in the
            // XML.
            this.Add(key, value);

            reader.ReadEndElement();
            // Skips whitespace so the loop test sees either the next item or the dictionary's
            // closing tag.
            reader.MoveToContent();
        }
        reader.ReadEndElement();            
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
        XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

        foreach (TKey key in this.Keys)
        {
            writer.WriteStartElement("item");

            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("value");             
            TValue value = this[key];                
            valueSerializer.Serialize(writer, value);                
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
    #endregion
}
