/*
 * Writes an exception's message and stack trace to LolaLaterList.err in the application directory,
 * replacing the earlier contents on each call.
 */
namespace LolaLaterList{
	using System;
	using System.IO;

	public class Log{
		public static void logError(Exception e){
			StreamWriter sw = null;
			try{
				sw = new StreamWriter(new Uri(Path.Combine(FileProcessor.getAppDirectory(), "LolaLaterList.err")).LocalPath);
				sw.Write(e.Message + "\n" + e.StackTrace);
			}finally{
				Closer.closeTextWriter(sw);
			}
		}
	}
}
