using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace IikoRESTPlugin
{
	/// <summary>
	/// IIikoService over HttpWebRequest, used in place of the WCF web channel, which cannot return
	/// a Stream under Mono. Each call fetches the URL of its operation's UriTemplate under the base
	/// address, with the binding's timeout, size limit and proxy choice.
	/// </summary>
	internal class IikoHttpService : IIikoService
	{
		public IikoHttpService( Uri baseAddress, WebHttpBinding binding )
		{
			_base = baseAddress.AbsoluteUri.TrimEnd('/') + "/";
			_binding = binding;
		}
		
		public Stream Authorize( string login, string password )
		{ return get("Authorize", login, password); }
		
		public Stream GetEvents( string token, string timeFrom, int revision )
		{ return get("GetEvents", token, timeFrom, revision); }
		
		public Stream GetMetadata( string token )
		{ return get("GetMetadata", token); }
		
		private Stream get( string operation, params object[] values )
		{
			MethodInfo method = typeof(IIikoService).GetMethod(operation);
			string url = ((WebInvokeAttribute)Attribute.GetCustomAttribute(method, typeof(WebInvokeAttribute))).UriTemplate;
			ParameterInfo[] parameters = method.GetParameters();
			for( int i = 0; i < parameters.Length; i++ )
				url = url.Replace("{" + parameters[i].Name + "}", Uri.EscapeDataString(Convert.ToString(values[i], CultureInfo.InvariantCulture) ?? String.Empty));
			
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_base + url);
			request.Method = "GET";
			request.Timeout = request.ReadWriteTimeout = (int)_binding.SendTimeout.TotalMilliseconds;
			if( !_binding.UseDefaultWebProxy )
				request.Proxy = null;
			
			// A non-success status throws WebException, as the channel throws for a fault.
			using (WebResponse response = request.GetResponse())
			using (Stream body = response.GetResponseStream()) {
				MemoryStream mem = new MemoryStream();
				body.CopyTo(mem);
				if( mem.Length > _binding.MaxReceivedMessageSize )
					throw new QuotaExceededException(String.Format("{0}: reply larger than {1} bytes", operation, _binding.MaxReceivedMessageSize));
				mem.Seek(0, SeekOrigin.Begin);
				return mem;
			}
		}
		
		private readonly string _base;
		private readonly WebHttpBinding _binding;
	}
}
