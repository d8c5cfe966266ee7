/*
 * Declares the REST calls the plugin makes, all as HTTP GET: login, event polling by time and
 * revision, and event metadata by token; each one returns the raw response body as a stream.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;

namespace IikoRESTPlugin
{
	[ServiceContract]
	public interface IIikoService
	{
		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "auth?login={login}&pass={password}")]
		Stream Authorize( string login, string password );

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "events?key={token}&from_time={timeFrom}&from_rev={revision}")]
		Stream GetEvents( string token, string timeFrom, int revision );

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "events/metadata?key={token}")]
		Stream GetMetadata( string token );
	}
}
