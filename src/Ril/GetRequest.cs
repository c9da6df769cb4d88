using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace LolaLaterList.Ril
{
	public class GetRequest : RilRequest
	{
		const string url = "https://readitlaterlist.com/v2/get";

		private string since;

		/// <summary>
		/// Without since, the service gives the whole list.
		/// </summary>
		public GetRequest (string username, string passwd, string since) : base (username, passwd)
		{
			if (since != null && !since.Equals ("")) {
				putArg ("since", since);
			}
			putArg ("format", "json");
			putArg ("tags", "1");
		}

		public override string getUrl ()
		{
			return url;
		}

		/// <summary>
		/// The since of the last answer, for the next request.
		/// </summary>
		public string getSince ()
		{
			return since;
		}

		/// <summary>
		/// Returns the answer's list as an ArrayList of RilPage; state "1" is a read page.
		/// </summary>
		public override Object processRilResponse (string response)
		{
			JObject answer = JObject.Parse (response);
			since = (string)answer ["since"];

			ArrayList pages = new ArrayList ();
			// An empty list may come as [] instead of {}.
			JObject list = answer ["list"] as JObject;
			if (list != null) {
				foreach (JProperty property in list.Properties ()) {
					JToken item = property.Value;
					RilPage page = new RilPage ();
					page.Id = (string)item ["item_id"];
					page.PageUrl = (string)item ["url"];
					page.Title = (string)item ["title"];
					page.Updated = Convert.ToInt32 ((string)item ["time_updated"]);
					if (item ["tags"] != null) {
						page.Tags = (string)item ["tags"];
					}
					page.Read = "1".Equals ((string)item ["state"]);
					pages.Add (page);
				}
			}
			return pages;
		}
	}
}
