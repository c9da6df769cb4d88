/*
 * Names the RIL authentication endpoint for a request that carries the base class's credentials;
 * processRilResponse ignores the response and returns null.
 */
using System;

namespace LolaLaterList.Ril
{
	public class AuthRequest : RilRequest
	{
		const string url = "https://readitlaterlist.com/v2/auth";

		public AuthRequest (string username, string passwd) : base (username, passwd)
		{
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
