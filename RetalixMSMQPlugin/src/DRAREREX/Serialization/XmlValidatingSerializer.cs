/*
 * Wraps XmlSerializer for a class type T so that failures are reported through the OnError event
 * rather than thrown. Deserialize can validate input against a schema file named at construction;
 * a validation problem throws inside the handler, and the same catch turns it into an OnError
 * report and a null result. XmlStringSerializer keeps the XML as an in-memory string: Serialize
 * fills it, Deserialize reads from it, and ToXML does the first step in one call.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using DRAREREX.Misc;

namespace DRAREREX.Serialization
{
    public class XmlValidatingSerializer<T> : IErrorReporter where T : class, new()
    {
        private string _schemaName;

        public XmlValidatingSerializer(string schemaName)
        {
            _schemaName = schemaName;
        }

        /// <summary>
        /// Returns false instead of throwing when serialization fails, after passing the exception
        /// to Error.
        /// </summary>
        public bool Serialize(TextWriter w, T value)
        {
            try
            {
                serializer.Serialize(w, value);
                return true;
            }
            catch(Exception e)
            {
                Error(e);
            }
            return false;
        } 

        public T Deserialize(TextReader r)
        {
            try
            {
                // With no schema name the settings stay null, so the reader is created with
                // default settings and no validation.
                XmlReaderSettings readerSettings = null;
                if (!string.IsNullOrEmpty(_schemaName))
                {
                    readerSettings = new XmlReaderSettings();
                    readerSettings.ValidationEventHandler += new ValidationEventHandler(validationEvent);
                    readerSettings.ValidationType = ValidationType.Schema;
                    readerSettings.Schemas.Add(null, _schemaName);
                }
                using (XmlReader reader = XmlReader.Create(r, readerSettings))
                    return serializer.Deserialize(reader) as T;
            }
            catch(Exception e)
            {
                Error(e);
            }
            return null;
        }

        #region IErrorReporter
        public event ContainingEventHandler<Exception> OnError;

        
        protected void Error(Exception e)
        {
            CSU.Call(this, OnError, e);
        }
        #endregion IErrorReporter

        /// <summary>
        /// Static in a generic class, so one serializer is shared per closed type T and built on
        /// first use by the serializer property.
        /// </summary>
        private static XmlSerializer _serializer;

        /// <summary>
        /// Throwing here aborts deserialization; Deserialize catches the exception, reports it
        /// through Error and returns null.
        /// </summary>
        private void validationEvent(object sender, ValidationEventArgs e)
        {
            throw new Exception(getErrorMessage(e));
        }

        private string getErrorMessage(ValidationEventArgs e)
        {
            if (e == null)
                return string.Empty;
            // Builds the message followed by File, Line and Column entries, each on its own line.
            return string.Format("{1}{0}File: {2}{0}Line: {3}{0}Column: {4}", Environment.NewLine, e.Message, e.Exception.SourceUri, e.Exception.LineNumber, e.Exception.LinePosition);
        }

        
        private XmlSerializer serializer
        {
            get
            {
                if (_serializer == null)
                    _serializer = new XmlSerializer(typeof(T));
                return _serializer;
            }
        }
    }


    public class XmlStringSerializer<T> : XmlValidatingSerializer<T>, ISerializer<T> where T : class, new()
    {
        private string _xml;

        public XmlStringSerializer() : this(null, null)
        {
        }

        public XmlStringSerializer(string xml) : this(xml, null)
        {
        }

        public XmlStringSerializer(string xml, string schemaName)
            : base(schemaName)
        {
            _xml = xml;
        }

        public string XML { get { return _xml; } }

        /// <summary>
        /// Returns null when serialization fails, because Serialize leaves XML cleared.
        /// </summary>
        public static string ToXML(T value)
        {
            var s = new XmlStringSerializer<T>();
            s.Serialize(value);
            return s.XML;
        }

        public bool Serialize(T value)
        {
            // Cleared first so that after a failed call XML is null rather than an earlier result.
            _xml = null;
            using (StringWriter w = new StringWriter())
                if(Serialize(w, value))
                {
                    _xml = w.ToString();
                    return true;
                }
            return false;
        }

        public T Deserialize()
        {
            // A null or empty string skips parsing and returns null without raising OnError.
            if (!string.IsNullOrEmpty(_xml))
                try
                {
                    using (StringReader r = new StringReader(_xml))
                        return Deserialize(r);
                }
                catch (Exception e)
                {
                    Error(e);
                }
            return null;
        }
    }
}
