using System;
using System.IO;

namespace DRAREREX.Serialization
{
    /// <summary>XML serializer of objects to and from a file</summary>
    /// <typeparam name="T">Type of the XML object.</typeparam>
    public class XmlFileSerializer<T> : XmlValidatingSerializer<T>, ISerializer<T> where T : class, new()
    {
        public XmlFileSerializer(string fileName) : base(null)
        {
            _fileName = fileName;
        }

        /// <summary>Writes the object to the file</summary>
        public bool Serialize(T value)
        {
            try
            {
                using (var writer = new StreamWriter(_fileName))
                {
                    return Serialize(writer, value);
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return false;
        }

        /// <summary>Reads the object from the file; null when it cannot be read</summary>
        public T Deserialize()
        {
            try
            {
                using (var reader = new StreamReader(_fileName))
                {
                    return Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return null;
        }

        private string _fileName;
    }
}
