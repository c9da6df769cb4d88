/*
 * Maps a page's content type to a file in the configured save directory and deletes saved copies.
 */
using System;
using Utils;
using System.IO;

namespace LolaLaterList.Downloading
{
	public class LocalPageHelper
	{
		public static string type2extension(ContentType type)
		{
			switch (type){
				case ContentType.Html: return "html";
				case ContentType.Jpeg: return "jpg";
				case ContentType.Gif: return "gif";
				case ContentType.Text: return "txt";	
				// Any other type, including Unknown, throws here, so downloadPage fails before it
				// creates a file.
				default: throw new UnsupportedContentException();
			}
		}

		// updates filename in RilPage	
		public static string getPageFilePath(ref RilPage page, ContentType contentType)
		{
			// Example: Id "42" with Jpeg sets SavedFileName to "42.jpg" before the directory is
			// prepended.
			page.SavedFileName = Path.ChangeExtension(page.Id, LocalPageHelper.type2extension(contentType));
			return getPageFilePath(page.SavedFileName);				
		}
		
		public static string getPageFilePath(string fileName)
		{
			String dir = MobileConfiguration.SaveDir;
			return Path.Combine(dir, fileName);
		}
		
		public static void removeSavedPage(RilPage page)
		{
			File.Delete(getPageFilePath(page.SavedFileName));
			page.SavedFileName="";
			page.SavedDir="";
		}		
		
	}
}
