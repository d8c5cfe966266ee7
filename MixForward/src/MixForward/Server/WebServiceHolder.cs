/*
 * Hosts this object as a single WCF service instance through WebServiceHost and turns each POST
 * body into one OnDataReceived event. Start builds the host on localhost at the configured port,
 * with one web endpoint for the IWebServiceServer contract. The three contract operations all lead
 * to posEvent, which reads the whole body, takes the caller's address from the incoming message
 * properties and answers with a Response. With a single instance and multiple concurrency,
 * posEvent can run on several request threads at once, so OnDataReceived handlers may be called
 * concurrently. After a failed Start or a Stop, _host is null and Stop has nothing more to close.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using DRAREREX.Misc;
using ForwardContracts;

namespace MixForward.Server
{
    /// <summary>
    /// Input over HTTP: POST /PosEvent on ServerPort. Each body goes to the plugin in one call;
    /// the sender's address is the client id and the terminal handed on.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class WebServiceHolder : IServer, IErrorReporter, IWebServiceServer
    {
        #region IServer Members

        public event EventHandler<ServerEventArgs> OnClientConnected;

        public event EventHandler<ServerEventArgs> OnClientDisconnected;

        public event EventHandler<ServerDataEventArgs> OnDataReceived;

        public event ContainingEventHandler<Exception> OnError;

        int _port;
        WebServiceHost _host;

        public WebServiceHolder(int port)
        {
            _port = port;
        }

        public string Name
        {
            get { return string.Format("'WEBSERVICE' server at port {0}", _port); }
        }

        public bool Start()
        {
            try
            {
                // Passing this object as the service instance requires the
                // InstanceContextMode.Single setting on the class.
                _host = new WebServiceHost(this, new Uri(string.Format("http://localhost:{0}/", _port)));
                WebHttpBinding binding = new WebHttpBinding();
                // Every body is read raw, whatever its content type, so a JSON body is not
                // deserialized into the Stream parameter.
                binding.ContentTypeMapper = new RawContentTypeMapper();
                // The empty relative address puts the endpoint at the base address; the routes of
                // the three operations come from the IWebServiceServer contract.
                _host.AddServiceEndpoint(typeof(IWebServiceServer), binding, "");
                _host.Open();
                return true;
            }
            catch (Exception ex)
            {
                onError(ex);
                // Cleared so a later Stop does not try to close a host that failed to open.
                _host = null;
                return false;
            }
        }

        public void Stop()
        {
            if (_host != null)
            {
                try
                {
                    _host.Close();
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
                _host = null;
            }
        }

        /// <summary>
        /// HTTP senders get only the answer to their request.
        /// </summary>
        public bool Send(string clientId, byte[] data)
        {
            return false;
        }

        #endregion

        #region IWebServiceServer Members

        public Response PosEventDefault(Stream stream)
        {
            return posEvent(stream);
        }

        public Response PosEventJson(Stream stream)
        {
            return posEvent(stream);
        }

        public Response PosEventXml(Stream stream)
        {
            return posEvent(stream);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Stop();
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        Response posEvent(Stream stream)
        {
            try
            {
                byte[] data;
                using (MemoryStream mem = new MemoryStream())
                {
                    stream.CopyTo(mem);
                    data = mem.ToArray();
                }

                // When no remote endpoint property is present, the client id and terminal stay
                // empty and the address stays null.
                string clientId = string.Empty;
                IPAddress address = null;
                RemoteEndpointMessageProperty remote = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (remote != null)
                {
                    clientId = remote.Address;
                    // TryParse leaves address null when the text is not an IP address; the raw
                    // text still serves as the id and terminal.
                    IPAddress.TryParse(remote.Address, out address);
                }

                CSU.Call<ServerDataEventArgs>(this, OnDataReceived, new ServerDataEventArgs(clientId, clientId, data, new PluginAdditionalInfo() { Address = address, Terminal = clientId }));
                // The message gives the byte count: a 250-byte body answers "OK 250".
                return new Response() { Success = true, Message = string.Format("OK {0}", data.Length) };
            }
            catch (Exception ex)
            {
                onError(ex);
                // Any failure, including one thrown by the data handlers, is reported through
                // OnError and reaches the caller as Success false with the exception text.
                return new Response() { Success = false, Message = ex.Message };
            }
        }

        void onError(Exception ex)
        {
            CSU.Call<Exception>(this, OnError, ex);
        }

        class RawContentTypeMapper : WebContentTypeMapper
        {
            public override WebContentFormat GetMessageFormatForContentType(string contentType)
            {
                // Raw for whatever content type arrives, so the body always reaches the Stream
                // parameter unparsed.
                return WebContentFormat.Raw;
            }
        }
    }

    /// <summary>
    /// The answer to a POST: whether the data was taken, and a message.
    /// </summary>
    [DataContract]
    public class Response
    {
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
