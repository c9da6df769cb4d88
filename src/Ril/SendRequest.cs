/*
 * Builds the arguments for the send call from two page lists. "new" carries the url and title of
 * each page, and "read" carries only the url. Each list is a compact JSON object that is then
 * url-encoded. The answer body is never used: processRilResponse always returns null.
 */
using System;
using System.Collections;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LolaLaterList.Ril
{
	/// <summary>
	/// Sends the pages added locally (url and title) and the urls of the read pages.
	/// </summary>
	public class SendRequest : RilRequest
	{
		const string url = "https://readitlaterlist.com/v2/send";

		public SendRequest (string username, string passwd, ArrayList newPages, ArrayList readPages) : base (username, passwd)
		{
			// Both are objects keyed "0", "1", ...
			JObject newObject = new JObject ();
			foreach (RilPage page in newPages) {
				JObject item = new JObject ();
				item ["url"] = page.PageUrl;
				item ["title"] = page.Title;
				newObject [newObject.Count.ToString ()] = item;
			}
			JObject readObject = new JObject ();
			foreach (RilPage page in readPages) {
				JObject item = new JObject ();
				item ["url"] = page.PageUrl;
				readObject [readObject.Count.ToString ()] = item;
			}
			// The JSON is encoded so it travels as a plain value in a name=value body; an empty
			// list gives "{}" before encoding.
			putArg ("new", WebUtility.UrlEncode (newObject.ToString (Formatting.None)));
			putArg ("read", WebUtility.UrlEncode (readObject.ToString (Formatting.None)));
		}

		public override string getUrl ()
		{
			return url;
		}

		public override Object processRilResponse (string response)
		{
			return null;
		}
	}
}
