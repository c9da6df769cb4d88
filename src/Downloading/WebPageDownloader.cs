/*
 * Fetches a page's URL and streams the response body into a local file whose extension comes from
 * the response's MIME type. As a side effect, the file name is stored on the page. The reader, the
 * response and the writer are closed in the finally block even when a step throws.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using Utils;

namespace LolaLaterList.Downloading
{
	public class WebPageDownloader
	{
		private static Hashtable ContentTypesMapping = new Hashtable
		{
			{ "text/html",		ContentType.Html },
			{ "image/jpeg",	ContentType.Jpeg },
			{ "text/plain",		ContentType.Text },
			{ "image/gif",		ContentType.Gif }
		};
		
		private static ContentType findContentType(HttpWebResponse resp)
		{
			String mimeType = resp.ContentType;
			foreach (String mtype in ContentTypesMapping.Keys){
	            // StartsWith lets a header with parameters, such as "text/html; charset=utf-8",
	            // still match its key.
	            if (mimeType.StartsWith(mtype)){
	            	return ((ContentType) ContentTypesMapping[mtype]);
	            }
	        }
			return ContentType.Unknown;
		}
		
		public static void downloadPage(RilPage page)
		{
			HttpWebResponse response = null;
			BinaryReader readStream = null;
			BinaryWriter writeStream = null;
			 
			int BUFFER_SIZE = 1024;
			
			try
			{
				WebRequest req = WebRequest.Create(page.PageUrl);
				response = (HttpWebResponse) req.GetResponse();
				ContentType contentType = findContentType(response);
				String fileName = LocalPageHelper.getPageFilePath(ref page, contentType);
				
				writeStream = new BinaryWriter( new FileStream(fileName, FileMode.Create) );					
				readStream = new BinaryReader(response.GetResponseStream());
				
				byte[] data = new byte[BUFFER_SIZE];
				int bytesRead;
				// Copies in chunks of up to 1024 bytes until Read returns 0 at the end of the
				// stream.
				while((bytesRead = readStream.Read(data, 0, BUFFER_SIZE)) > 0)
				{
				    writeStream.Write(data, 0, bytesRead);
				}
			} 
			finally
			{
				Closer.closeBinaryReader(readStream);
				Closer.closeWebResp(response);
				Closer.closeBinaryWriter(writeStream);
			}
		}

	
	}
}
