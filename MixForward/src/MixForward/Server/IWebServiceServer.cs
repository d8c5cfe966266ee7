/*
 * Declares a WCF REST contract where clients POST a raw body stream to /PosEvent and receive a
 * Response; the plain route and the content=json query use JSON, while content=xml uses XML for
 * request and response formats.
 */
using System.ServiceModel.Web;
using System.ServiceModel;
using System.IO;

namespace MixForward.Server
{
    [ServiceContract]
    public interface IWebServiceServer
    {
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/PosEvent", Method="POST")]
        Response PosEventDefault(Stream stream);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/PosEvent?content=json", Method = "POST")]
        Response PosEventJson(Stream stream);

        [WebInvoke(RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/PosEvent?content=xml", Method = "POST")]
        Response PosEventXml(Stream stream);
    }
}
