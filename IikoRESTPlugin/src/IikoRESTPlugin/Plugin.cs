/*
 * Polls a REST service on a one-shot timer and passes each event to the host as its own XML
 * document. Setup must run first: it reads the settings, loads the stylesheet from the assembly's
 * folder and builds the service client; Start then arms the timer. Each tick logs in if no token
 * is held, saving metadata files after login, then fetches events from the last revision,
 * transforms them and raises OnDataReady for each one. Errors go out through OnPosError, and a
 * failed tick reports disconnection and, if connected, clears the token so the next tick logs in
 * again.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Security.Cryptography;
using System.Text;
using DRAREREX.Misc;
using ForwardContracts;
using DRAREREX.Serialization;

namespace IikoRESTPlugin
{
	internal class Plugin : IAutonomousPosPlugin
	{
		public Plugin()
		{
			_timer = new Timer(onTimer);
		}
		
		public void Setup( string settings )
		{
			_settings = new XmlStringSerializer<PluginSettings>(settings).Deserialize();
			if( _settings == null ) onError(new Exception("Invalid settings: " + settings));
			
			try {
				// A missing or invalid stylesheet is reported and then rethrown, so Setup fails.
				_transform.Load(Path.Combine(folder, XSLT));
			} catch( Exception ) {
				onError(new Exception("Cannot load " + XSLT));
				throw;
			}
			
			WebHttpBinding binding = new WebHttpBinding();
			binding.MaxReceivedMessageSize = MAX_MESSAGE_SIZE;
			// Open, close, send and receive all share the 20-second TIMEOUT.
			binding.OpenTimeout = binding.CloseTimeout = binding.SendTimeout = binding.ReceiveTimeout = TIMEOUT;
			binding.UseDefaultWebProxy = false;
			
			_service = new IikoHttpService(new Uri(_settings.BaseURL), binding);
		}
		
		public bool Start()
		{
			// Stopping first resets the timer and raises OnDisconnected if connected, so a
			// repeated Start begins from a fresh login.
			Stop();
			_running = true;
			// Due time only, period Infinite: the timer fires once and onTimer re-arms it at its
			// end, in milliseconds.
			_timer.Change(_settings.RequestInterval, Timeout.Infinite);
			return true;
		}
		
		public void Stop()
		{
			// The lock pairs with the re-arm in onTimer: once _running is false under it, a
			// finishing tick cannot restart the timer.
			lock( _timer ) {
				_running = false;
				_timer.Change(Timeout.Infinite, Timeout.Infinite);
			}
			disconnected();
		}
		
		public string GetPluginType()
		{
			return "IikoREST";
		}
		
		public string GetFullDescription()
		{
			return "Implementation of the Iiko protocol for REST";
		}
		
		public void Dispose()
		{
			Stop();
			_timer.Dispose();
		}
		
		#region private
		
		private const string XSLT = "IikoEvents.xslt";
		private const string METADATA = "IicoMetadata.xml";
		/// <summary>
		/// Local time with milliseconds and no zone offset; the quoted separators keep
		/// culture-specific separators out of the text.
		/// </summary>
		private const string TIME_ISO = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff";
		private const string REVISION_NODE = "//revision";
		private const string TERMINAL_NODE = "terminal";
		/// <summary>
		/// 10 &lt;&lt; 20 is 10,485,760 bytes, the largest response the binding accepts.
		/// </summary>
		private const long MAX_MESSAGE_SIZE = 10 << 20;
		private static readonly TimeSpan TIMEOUT = new TimeSpan(0, 0, 20);
		
		private string folder { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

		private void onTimer( object state )
		{
			try {
				if( checkConnection() ) {
					// _receiveTime is set once at construction, so every request sends the same
					// from_time; progress between requests comes from _revision.
					XPathDocument original = new XPathDocument(_service.GetEvents(_token, _receiveTime.ToString(TIME_ISO), _revision));
					try {
						// The next request starts after the revision in this response: a revision
						// of 41 makes the next from_rev 42. If the node is missing, the error is
						// reported and the old revision kept.
						_revision = original.CreateNavigator().SelectSingleNode(REVISION_NODE).ValueAsInt + 1;
					} catch( Exception e ) {
						onError(e);
					}
					
					XmlDocument doc = new XmlDocument();
					// The transform writes straight into doc through this writer; disposing it
					// completes the document.
					using (XmlWriter writer = doc.CreateNavigator().AppendChild())
						_transform.Transform(original, null, writer);
					
					// Each child of the transformed root is one event; nodes without a terminal
					// child are skipped.
					foreach( XmlNode node in doc.FirstChild.ChildNodes ) {
						XmlElement terminalElem = node[TERMINAL_NODE];
						if( terminalElem != null ) {
							// не работает XmlDocument.AppendChild(node) !!!
							XmlDocument eventDoc = new XmlDocument();
							// A deep import copies the node and its subtree so that it belongs to
							// eventDoc.
							eventDoc.AppendChild(eventDoc.ImportNode(node, true));
							OnDataReady(this, new DataReadyEventArgs(terminalElem.InnerText, eventDoc));
						}
					}
				}
			} catch( Exception e ) {
				onError(e);
				disconnected();
			}
			// Re-armed even after errors so polling carries on, unless Stop came meanwhile.
			lock( _timer )
				if( _running ) _timer.Change(_settings.RequestInterval, Timeout.Infinite);
		}
		
		private bool checkConnection()
		{
			// The password is sent as the lowercase hex SHA-1 of its UTF-8 bytes, 40 characters
			// long.
			if( String.IsNullOrEmpty(_token) ) {
				string passw = String.Empty;
				using (SHA1 sha = SHA1.Create()) {
			    	foreach( byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(_settings.Password)) )
						passw += b.ToString("x2");
				}

				// The whole response body becomes the token.
				_token = toString(_service.Authorize(_settings.Login, passw));
				if( !String.IsNullOrEmpty(_token) ) {
					// The metadata is buffered in memory so it can be read three times, rewinding
					// before the file copy and before parsing.
					using (MemoryStream mem = new MemoryStream()) {
						using (Stream rez = _service.GetMetadata(_token))
							rez.CopyTo(mem);
						
						mem.Seek(0, SeekOrigin.Begin);
						saveMetadata(mem);
						
						mem.Seek(0, SeekOrigin.Begin);
						XPathDocument md = new XPathDocument(mem);
						
						saveFunctionMap(md);
						saveXmlTitles(md);
					}
				}
				connected();
			}
			return !String.IsNullOrEmpty(_token);
		}
		
		private void saveMetadata( Stream stream ) {
			using (Stream file = File.Create(Path.Combine(folder, METADATA)))
				stream.CopyTo(file);
		}

		private void saveFunctionMap( XPathDocument doc )
		{
			StringBuilder builder = new StringBuilder();
			genFunctions
			(
				doc,
				(funcNum, funcId, funcName) =>
				{
					// One Function line per type: its id as name, its name as description and the
					// packed number as content.
					builder.AppendLine(String.Format("    <Function name=\"{0}\" description=\"{1}\">{2}</Function>", funcId, funcName, funcNum));
				},
				null,
				null
			);
			File.WriteAllText(Path.Combine(folder, "FunctionMap.txt"), builder.ToString());
		}
		
		private void saveXmlTitles( XPathDocument doc )
		{
			StringBuilder builder = new StringBuilder();
			StringBuilder builderNames = new StringBuilder();
			builderNames.AppendLine("[FUNCTIONNAME]");
			genFunctions
			(
				doc,
				(funcNum, funcId, funcName) =>
				{
					// Each function block is a [number] header, the function name, one line per
					// attribute, then a blank line.
					builder.AppendLine(String.Format("[{0}]", funcNum));
				    builder.AppendLine(funcName);
				},
				(attrId, attrName) => builder.AppendLine(String.Format(" {0}: <{1}>", attrName, attrId)),
				(funcNum, funcId, funcName) =>
				{
					builder.AppendLine();
				    // Collected separately and appended after all blocks as the [FUNCTIONNAME]
				    // section of number=name lines.
				    builderNames.AppendLine(String.Format("{0}={1}", funcNum, funcName));
				}
			);
			builder.Append(builderNames);
			// Written in Encoding.Default, the system's default code page.
			File.WriteAllText(Path.Combine(folder, "iiko_default_xml_titles.txt"), builder.ToString(), Encoding.Default);
		}
		
		private void genFunctions( XPathDocument doc
								 , Action<int, string, string> onFunctionStart
								 , Action<string, string> onAttribute
								 , Action<int, string, string> onFunctionEnd )
		{
			int groupNum = 0;
			foreach( XPathNavigator group in doc.CreateNavigator().Select("//group") ) {
				groupNum++;
				int typeNum = 0;
				foreach( XPathNavigator type in group.Select("type") ) {
					typeNum++;
					
					// funcNum packs the 1-based group and type positions: the third type in the
					// second group gives 2003, unique while a group holds fewer than 1000 types.
					int funcNum = groupNum * 1000 + typeNum;
					string funcId = type.SelectSingleNode("id").Value;
					string funcName = type.SelectSingleNode("name").Value;
					
					// A null callback skips that step; saveFunctionMap passes null for attributes
					// and end to skip them.
					if( onFunctionStart != null ) onFunctionStart(funcNum, funcId, funcName);
					
					if( onAttribute != null ) {
						foreach( XPathNavigator attr in type.Select("attribute") ) {
							string attrId = attr.SelectSingleNode("id").Value;
							string attrName = attr.SelectSingleNode("name").Value;
							onAttribute(attrId, attrName);
						}
					}
					
					if( onFunctionEnd != null ) onFunctionEnd(funcNum, funcId, funcName);
				}
			}
		}

		private string toString( Stream stream )
		{
			// Both usings dispose the same response stream once everything has been read.
			using (Stream s = stream)
			using (StreamReader r = new StreamReader(stream))
				return r.ReadToEnd();
		}
		
		private void connected()
		{
			// The flag makes OnConnected fire only on a change from disconnected.
			if( !_connected ) {
				_connected = true;
				CSU.Call(this, OnConnected);
			}
		}
		
		private void disconnected()
		{
			// Clearing the token here forces checkConnection to log in again on the next tick.
			if( _connected ) {
				_connected = false;
				_token = null;
				CSU.Call(this, OnDisconnected);
			}
		}
		
		private void onError( Exception ex )
		{
			CSU.Call(this, OnPosError, new PosErrorEventArgs(ex));
		}
		
		public event EventHandler OnConnected;
		public event EventHandler OnDisconnected;
		public event EventHandler<DataReadyEventArgs> OnDataReady;
		public event EventHandler<PosErrorEventArgs> OnPosError;
		
		private PluginSettings _settings;
		
		private IIikoService _service;
		private Timer _timer;
		private bool _running;
		
		private string _token;
		private bool _connected;
		private XslCompiledTransform _transform = new XslCompiledTransform();
		private DateTime _receiveTime = DateTime.Now;
		private int _revision;
		
		#endregion
	}
}
