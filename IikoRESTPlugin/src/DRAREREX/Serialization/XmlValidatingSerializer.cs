using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using DRAREREX.Misc;

namespace DRAREREX.Serialization
{
	/// <summary>
	/// XMLValidatingSerializer - сериализация с проверкой объекта по схеме
	/// </summary>
	public class XmlValidatingSerializer<T> : IErrorReporter where T : class, new()
	{
		/// <summary>
		/// A null or empty schema name turns validation off in Deserialize.
		/// </summary>
		public XmlValidatingSerializer( string schemaName ) { _schemaName = schemaName; }
		private string _schemaName;

		/// <summary>
		/// Сериализовать объект в поток
		/// </summary>
		public bool Serialize( TextWriter w, T value )
		{
			try {
				// Failures are reported through OnError rather than thrown, and the caller sees
				// false.
				serializer.Serialize(w, value); return true;
			} catch( Exception e ) {
				Error(e);
			}
			return false;
		}

		/// <summary>
		/// Десериализовать объект из потока
		/// </summary>
		public T Deserialize( TextReader r )
		{
			try {
				// Null settings make XmlReader.Create use defaults with no schema validation.
				XmlReaderSettings settings = null;
				
				if( !string.IsNullOrEmpty(_schemaName) ) {
					settings = new XmlReaderSettings();
					// The first validation problem stops reading and is raised through OnError.
					settings.ValidationEventHandler += validationEvent;
					settings.ValidationType = ValidationType.Schema;
					settings.Schemas.Add(null, _schemaName);
				}
				
				using (XmlReader reader = XmlReader.Create(r, settings))
					return serializer.Deserialize(reader) as T;
			} catch( Exception e ) {
				Error(e);
			}
			return null;
		}
		
		/// <summary>
		/// Static, so one serializer is shared per T; the lazy creation is not locked across
		/// threads.
		/// </summary>
		private static XmlSerializer _serializer;
		private XmlSerializer serializer
		{
			get { return _serializer?? (_serializer = new XmlSerializer(typeof(T))); }
		}

		/// <summary>
		/// Событие об ошибке
		/// </summary>
		public event ContainingEventHandler<Exception> OnError;

		/// <summary>
		/// Вызвать событие об ошибке
		/// </summary>
		protected void Error( Exception e )
		{
			CSU.Call(this, OnError, e);
		}

		private void validationEvent( object sender, ValidationEventArgs e )
		{
			throw new Exception(getErrorMessage(e));
		}

		private string getErrorMessage( ValidationEventArgs e )
		{
			if( e == null ) return string.Empty;
			// Message first, then file, line and column on separate lines.
			return string.Format("{1}{0}File: {2}{0}Line: {3}{0}Column: {4}", Environment.NewLine, e.Message, e.Exception.SourceUri, e.Exception.LineNumber, e.Exception.LinePosition );
		}
	}
}
