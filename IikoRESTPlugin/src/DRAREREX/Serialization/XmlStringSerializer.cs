using System;
using System.IO;

namespace DRAREREX.Serialization
{
	public interface ISerializer<T>
	{
		bool Serialize( T value );
		T Deserialize();
	}

	/// <summary>
	/// XMLStringSerializer - сериализация/десериализация объекта. В случае неудачи
	/// генерируется событие OnError.
	/// </summary>
	public class XmlStringSerializer<T> : XmlValidatingSerializer<T>, ISerializer<T> where T : class, new()

	{
		/// <summary>
		/// With no XML, Deserialize returns null until Serialize fills it.
		/// </summary>
		public XmlStringSerializer() : this(null, null) {}
		public XmlStringSerializer( string xml ) : this(xml, null) { }
		public XmlStringSerializer( string xml, string schemaName ) : base(schemaName) { _xml = xml; }
		
		/// <summary>
		/// XML строка десериализованного объекта
		/// </summary>
		public string XML { get { return _xml; } }

		/// <summary>
		/// Конвертировать объект в строку
		/// </summary>
		public static string ToXML( T value )
		{
			XmlStringSerializer<T> serializer = new XmlStringSerializer<T>();
			// The result of Serialize is ignored; on failure XML is null.
			serializer.Serialize(value);
			return serializer.XML;
		}
		
		/// <summary>
		/// Сериализовать объект
		/// </summary>
		public bool Serialize( T value )
		{
			// Cleared first so a failed call never leaves an earlier result in XML.
			_xml = null;
			using( StringWriter w = new StringWriter() ) {
				if( Serialize(w, value) ) {
					_xml = w.ToString();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Десериализовать объект
		/// </summary>
		public T Deserialize()
		{
			// Null or empty XML gives null without raising OnError.
			if( !string.IsNullOrEmpty(_xml) ) {
				try {
				using (StringReader sr = new StringReader(_xml))
					return Deserialize(sr);
				}catch( Exception e ) {
					Error(e);
				}
			}
			return default(T);
		}

		private string _xml;
	}
}
