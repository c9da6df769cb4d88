/*
 * Base for RIL requests: the constructor stores credentials and API key as "key=value" entries,
 * subclasses supply the endpoint and response handling, and getRequestParams returns the live
 * entry list.
 */
using System;
using System.Text;
using System.Collections;

namespace LolaLaterList.Ril
{
	public abstract class RilRequest
	{
		
		public static string rilKey = "YOUR_API_KEY";
		
		ArrayList requestParams = new ArrayList ();

		public RilRequest (string user, string pass)
		{
			// Credentials are escaped, so "a b" becomes "a%20b"; the API key is appended
			// unescaped.
			putArg ("username", Uri.EscapeDataString (user));
			putArg ("password", Uri.EscapeDataString (pass));
			putArg ("apikey", rilKey);
		}

		public abstract string getUrl ();
		
		public ArrayList getRequestParams ()
		{
			return requestParams;
		}

		public abstract Object processRilResponse (string response);

		protected void putArg (string key, Object value)
		{
			StringBuilder sbRequestParam = new StringBuilder ();
			sbRequestParam.Append (key);
			sbRequestParam.Append ("=");
			sbRequestParam.Append (value);
			requestParams.Add (sbRequestParam);
		}
	}
}
