using System;

namespace LolaLaterList.Sys
{
	/// <summary>
	/// Unix time stamps, in seconds, as the RIL service gives them.
	/// </summary>
	public class TimeStamp
	{
		private static DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static int DateTime2TimeStamp(DateTime dateTime)
		{
			return (int)(dateTime.ToUniversalTime() - EPOCH).TotalSeconds;
		}

		public static DateTime TimeStamp2DateTime(int timeStamp)
		{
			return EPOCH.AddSeconds(timeStamp).ToLocalTime();
		}
	}
}
