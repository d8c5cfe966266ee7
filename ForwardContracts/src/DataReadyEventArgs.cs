/*
 * Carries one keyed payload for OnDataReady events, as XML, text or raw bytes. Each constructor
 * sets the key and exactly one payload, so the other two properties stay null. Callers check which
 * of XML, Text or Buffer is non-null to learn the form.
 */
using System;
using System.Xml;

namespace ForwardContracts
{
	public class DataReadyEventArgs : EventArgs
	{
		private string _key;
		private XmlDocument _xml;
		private string _text;
		private byte[] _buffer;
		
		public DataReadyEventArgs(string key, XmlDocument xml)
		{
			// A null or empty key throws ArgumentNullException; an empty byte array is still
			// accepted.
			if (string.IsNullOrEmpty(key) || xml == null)
			{
				throw new ArgumentNullException();
			}
			_key = key;
			_xml = xml;
		}

		public DataReadyEventArgs(string key, string text)
		{
			// Empty text also throws ArgumentNullException.
			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException();
			}
			_key = key;
			_text = text;
		}
		
		public DataReadyEventArgs(string key, byte[] buffer)
		{
			if (string.IsNullOrEmpty(key) || buffer == null)
			{
				throw new ArgumentNullException();
			}
			_key = key;
			_buffer = buffer;
		}
        
		public string Key
		{
			get { return _key; }
		}

		public XmlDocument XML
		{
			get { return _xml; }
		}

		public string Text
		{
			get { return _text; }
		}

		public byte[] Buffer
		{
			get {return _buffer;}
	   	}
	}
}
