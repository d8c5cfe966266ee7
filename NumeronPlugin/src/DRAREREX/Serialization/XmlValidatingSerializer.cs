using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using DRAREREX.Misc;

namespace DRAREREX.Serialization
{
    /// <summary>Реализует XML-сериализатор, с проверкой корректности файлов XML по схеме.</summary>
    /// <typeparam name="T">Тип XML-объекта сериализации</typeparam>
    public class XmlValidatingSerializer<T>: IErrorReporter where T: class, new()
    {
        /// <summary>Конструктор класса XmlValidatingSerializer</summary>
        /// <param name="schemaName">Путь к файлу схемы, по которой будет проверяться xml-документ при десериализации</param>
        public XmlValidatingSerializer(string schemaName)
        {
            // A null or empty schema path turns validation off in Deserialize.
            _schemaName = schemaName;
        }

        /// <summary>Сериализует данные в пример класса <b>T</b> в <b>XML</b> в потоке</summary>
        /// <remarks>Используется для сериализации в трассу.</remarks>
        /// <param name="w">Выходной параметр, куда помещается <b>XML</b> в виде <b>string</b>а</param>
        public bool Serialize(TextWriter w, T value)
        {
            // Neither Serialize nor Deserialize throws. Any exception is handed to OnError, and
            // the result becomes false or null.
            try
            {
                serializer.Serialize(w, value);
                return true;
            }
            catch (Exception e)
            {
                Error(e);
            }

            return false;
        }

        /// <summary>Десериализует данные в пример класса <b>T</b> из <b>XML</b> в потоке с подсветкой ошибок, найденных в xml-файле</summary>
        /// <remarks>Используется для десериализации.</remarks>
        /// <param name="r">Поток, из которого читается <b>XML</b></param>
        public T Deserialize(TextReader r)
        {
            try
            {
                XmlReaderSettings settings = null;

                if (!string.IsNullOrEmpty(_schemaName))
                {
                    settings = new XmlReaderSettings();
                    // With a handler attached, XmlReader passes schema violations to it instead of
                    // throwing. The handler throws, so the first violation ends reading and null is
                    // returned.
                    settings.ValidationEventHandler += validationEvent;
                    settings.ValidationType = ValidationType.Schema;
                    // The schema file is loaded again on every Deserialize call.
                    settings.Schemas.Add(null, _schemaName);
                }

                using (var xmlReader = XmlReader.Create(r, settings))
                {
                    return serializer.Deserialize(xmlReader) as T;
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return null;
        }

        /// <summary>Событие, возникающее при ошибке валидации</summary>
        public event ContainingEventHandler<Exception> OnError;

        /// <summary>Вызывает событие ошибки, передавая исключение <b>e</b></summary>
        /// <param name="e">Выброшенное исключение.</param>
        protected void Error(Exception e)
        {
            CSU.Call(this, OnError, e);
        }

        /// <summary>Обработчик ошибок валидации</summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргумент</param>
        private void validationEvent(object sender, ValidationEventArgs e)
        {
            throw new Exception(getErrorMessage(e));
        }

        /// <summary>Создаёт сообщение с ошибкой, на основе аргумента</summary>
        /// <param name="e">Аргумент, с полями положения найденной ошибки</param>
        /// <returns>Текст сообщения с ошибкой и местом возникновения</returns>
        private string getErrorMessage(ValidationEventArgs e)
        {
            // Message text comes first, then file, line and column, each on its own line.
            return e == null ? String.Empty : String.Format(
                "{1}{0}File: {2}{0}Line: {3}{0}Column: {4}",
                Environment.NewLine, e.Message, e.Exception.SourceUri,
                e.Exception.LineNumber, e.Exception.LinePosition);
        }

        /// <summary>Ленивая работа с полем _serializer</summary>
        private XmlSerializer serializer
        {
            get
            {
                // The field is static, so every serializer for the same T shares this one instance
                // regardless of its schema.
                if (_serializer == null)
                {
                    // Building an XmlSerializer is expensive, so it is created once on first use
                    // and kept.
                    _serializer = new XmlSerializer(typeof(T));
                }

                return _serializer;
            }
        }

        /// <summary>Путь к файлу-схеме XML</summary>
        private string _schemaName;

        /// <summary>Сериализатор</summary>
        private static XmlSerializer _serializer;
    }
}
