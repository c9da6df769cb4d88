using System;
using System.IO;
using System.Net;
using System.Text;

namespace LolaLaterList.Ril
{
	public class RilConnection
	{
		/// <summary>
		/// POSTs the request's parameters and returns what its processRilResponse makes of the
		/// answer. Any answer but 200 throws.
		/// </summary>
		public static Object sendRequest (RilRequest request)
		{
			StringBuilder body = new StringBuilder ();
			foreach (StringBuilder param in request.getRequestParams ()) {
				if (body.Length > 0) {
					body.Append ('&');
				}
				body.Append (param);
			}

			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create (serverUrl (request.getUrl ()));
			webRequest.Method = "POST";
			webRequest.ContentType = "application/x-www-form-urlencoded";

			StreamWriter sw = null;
			HttpWebResponse response = null;
			StreamReader sr = null;
			try {
				sw = new StreamWriter (webRequest.GetRequestStream ());
				sw.Write (body.ToString ());
				Closer.closeTextWriter (sw);
				try {
					response = (HttpWebResponse)webRequest.GetResponse ();
				} catch (WebException e) {
					// An answer other than 2xx comes with the exception.
					response = (HttpWebResponse)e.Response;
					if (response == null) {
						throw;
					}
				}
				if (response.StatusCode == HttpStatusCode.Unauthorized) {
					throw new Exception ("Wrong user name or password");
				}
				if (response.StatusCode != HttpStatusCode.OK) {
					throw new Exception ("RIL service answered " + (int)response.StatusCode + " " + response.StatusDescription);
				}
				sr = new StreamReader (response.GetResponseStream ());
				return request.processRilResponse (sr.ReadToEnd ());
			} finally {
				Closer.closeTextWriter (sw);
				Closer.closeStreamReader (sr);
				Closer.closeWebResp (response);
			}
		}

		/// <summary>
		/// With ril_server set, e.g. http://127.0.0.1:8080, it takes the place of the scheme and
		/// host in url; the path is kept.
		/// </summary>
		private static string serverUrl (string url)
		{
			String server = MobileConfiguration.RilServer;
			if (server == null || server.Equals ("")) {
				return url;
			}
			return server.TrimEnd ('/') + new Uri (url).PathAndQuery;
		}
	}
}
