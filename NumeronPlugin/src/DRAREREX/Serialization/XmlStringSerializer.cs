using System;
using System.IO;

namespace DRAREREX.Serialization
{
    /// <summary>Сериализатор XML-объектов для <b>string</b>а</summary>
    /// <typeparam name="T">Тип XML-объекта сериализации.</typeparam>
    public class XmlStringSerializer<T> : XmlValidatingSerializer<T>, ISerializer<T> where T: class, new()
    {
        /// <summary>Конструктор класса XMLSerializer</summary>
        public XmlStringSerializer() : this(null, null)
        {
        }

        /// <summary>Конструктор класса XMLSerializer</summary>
        public XmlStringSerializer(string xml) : this(xml, null)
        {
        }

        /// <summary>Конструктор класса XmlValidatingSerializer</summary>
        /// <param name="schemaName">Путь к файлу схемы, по которой будет проверяться xml-документ при десериализации</param>
        public XmlStringSerializer(string xml, string schemaName) : base(schemaName)
        {
            // xml is the text Deserialize() will read; schemaName goes to the base class for
            // validation.
            _xml = xml;
        }

        /// <summary>XML-объект. Кэширование</summary>
        public string XML
        {
            get { return _xml; }
        }

        /// <summary>Создаёт xml-данные из объекта</summary>
        /// <param name="value">Значение, которое будет сериализовано</param>
        /// <returns>xml-обектр в виде строкового объекта</returns>
        public static string ToXML(T value)
        {
            // A throwaway instance is used, so errors go to an OnError with no subscribers.
            // Failure shows only as a null result.
            var serializer = new XmlStringSerializer<T>();
            serializer.Serialize(value);
            return serializer.XML;
        }

        /// <summary>Сериализует объект, с записью в закэшированное поле</summary>
        public bool Serialize(T value)
        {
            // Cleared first so that after a failed call XML is null instead of holding an earlier
            // result.
            _xml = null;

            using (var writer = new StringWriter())
            {
                if (Serialize(writer, value))
                {
                    // StringWriter reports UTF-16 as its encoding, so the XML declaration written
                    // here names utf-16.
                    _xml = writer.ToString();
                    return true;
                }
            }

            return false;
        }

        /// <summary>Десериализует объект, с чтением из закэшированного поля</summary>
        public T Deserialize()
        {
            // Если не нул
            if (!String.IsNullOrEmpty(_xml))
            {
                // Null or empty cached text returns null without raising OnError.
                try
                {
                    using (var reader = new StringReader(_xml))
                    {
                        return Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    Error(e);
                }
            }

            return null;
        }

        /// <summary>Закэшированное значение</summary>
        private string _xml;
    }
}
