/*
 * Static helpers that close a writer, reader or web response in a single call, doing nothing when
 * given null, so callers can use them in finally blocks.
 */
namespace LolaLaterList {
	using System.Net;
	using System.IO;
	using System.Xml;

	/*
	 * 各種Streamのクローズ処理. 
	 * 呼出元の処理をスッキリ見せるために1行で済むようにしてある. 
	 */
	public class Closer {

		public static void closeTextWriter(TextWriter sw){
			if (sw != null){
				sw.Close();
			}
		}

		public static void closeWebResp(WebResponse response){
			if (response != null){
				response.Close();
			}
		}

		/// <summary>
		/// Gets the request's response through GetResponse and closes that response; a null request
		/// is ignored.
		/// </summary>
		public static void closeWebResp(WebRequest req){
			if (req != null){
				closeWebResp(req.GetResponse());
			}
		}

		public static void closeStreamReader(StreamReader sr){
			if (sr != null){
				sr.Close();
			}
		}

		public static void closeXmlWriter(XmlWriter w){
			if (w != null){
				w.Close();
			}
		}

		public static void closeBinaryReader(BinaryReader r){
			if (r != null){
				r.Close();
			}
		}

		public static void closeBinaryWriter(BinaryWriter w){
			if (w != null){
				w.Close();
			}
		}
	}
}
