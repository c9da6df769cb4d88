/*
 * Holds per-browser settings. For now this is one read-only flag, fixed at construction, that says
 * whether the browser opens local files.
 */
namespace LolaLaterList {
	/* * * * * * * * * * * * * * * * * * * * *
	 * 各ブラウザの個別設定を追加したいとき *
	 * * * * * * * * * * * * * * * * * * * * */
	public class BrowserConfig {
		bool opensLocalFiles;

		public BrowserConfig(bool opensLocalFiles){
            this.opensLocalFiles = opensLocalFiles;
        }

		public bool OpensLocalFiles {
			get {
				return this.opensLocalFiles;
			}
		}

	}
}
