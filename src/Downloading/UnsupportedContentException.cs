/*
 * Thrown when a content type has no file extension to save it under.
 */
using System;

namespace LolaLaterList.Downloading
{
	public class UnsupportedContentException : Exception
	{
		public UnsupportedContentException()
		{}
	}
}
