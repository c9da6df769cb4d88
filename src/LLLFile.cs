/*
 * Saves the page list to LolaLaterList.txt in the application directory, one pipe-separated line
 * per page, and reads it back into a model. Saving writes unread pages and then read pages to a
 * temporary file, then swaps it in for the real file. Loading accepts older, shorter lines, adds
 * each page to the model and sorts the unread pages at the end.
 */
namespace LolaLaterList {
	using System;
	using System.Collections;
	using System.Text;
	using System.IO;

    /**
     * LolaLaterList.txtの読み書き. 
     * 書き出しはtempファイルに一旦出力後, re-nameすることでトランザクションっぽくする. 
     */
    public class LLLFile {
        /// <summary>
        /// Base64 output never contains '|', so the encoded URL, title and tags fields cannot split
        /// a line.
        /// </summary>
        static char SEPARATOR;
		static String FILENAME;

        static LLLFile() {
            SEPARATOR = '|';
			FILENAME = new Uri(Path.Combine(FileProcessor.getAppDirectory(),"LolaLaterList.txt")).LocalPath;
        }

        private static void saveList(StreamWriter sw, ArrayList list) {
            foreach (RilPage page in list) {
                StringBuilder sb = new StringBuilder();
                sb.Append(page.Id);
                sb.Append(SEPARATOR);
                sb.Append(base64(page.PageUrl));
                sb.Append(SEPARATOR);
                sb.Append(base64(page.Title));
                sb.Append(SEPARATOR);
                sb.Append(page.Updated);
                sb.Append(SEPARATOR);
                sb.Append(page.Read);
                sb.Append(SEPARATOR);
                sb.Append(page.DownloadStatus);
				sb.Append(SEPARATOR);
				sb.Append(page.Source);
				sb.Append(SEPARATOR);
				sb.Append(page.SavedFileName);
				sb.Append(SEPARATOR);
				sb.Append(page.SavedDir);
				sb.Append(SEPARATOR);
				sb.Append(base64(page.Tags));
                sw.WriteLine(sb.ToString());
            }
        }

        public static void saveModel(LolaLaterListModel model) {
			// For .../LolaLaterList.txt this gives .../LolaLaterList.txt.tmp, next to the real
			// file.
			String tempFilename = Path.ChangeExtension(FILENAME, "txt.tmp");
			StreamWriter sw=null;
            try {
				sw = new StreamWriter(tempFilename);
                saveList(sw, model.UnreadPages);
                saveList(sw, model.ReadPages);
            } finally {
				Closer.closeTextWriter(sw);
            }
			// File.Move fails when the target already exists, so the old file is deleted first;
			// File.Delete ignores a missing file.
			File.Delete(FILENAME);
			File.Move(tempFilename, FILENAME);
        }

        public static void loadModel(LolaLaterListModel emptyModel) {
			String line;

            try {
				using (StreamReader sr = new StreamReader(FILENAME)){
					while ((line = sr.ReadLine()) != null) {
						String[] array = line.Split(SEPARATOR);
						RilPage page = new RilPage();
						page.Id = array[0];
						page.PageUrl = unbase64(array[1]);
						page.Title = unbase64(array[2]);
						page.Updated = Convert.ToInt32(array[3]);
						// Matches the "True" that bool.ToString writes, regardless of case.
						page.Read = "TRUE".Equals(array[4].ToUpper());
						// Shorter lines keep RilPage defaults for absent fields: five fields set
						// values up to Read, six add DownloadStatus, and nine add the source and
						// saved location.
						if (array.Length > 5) {
							page.DownloadStatus = (DownloadStatus)Enum.Parse(typeof(DownloadStatus),array[5],true);
						}
						if (array.Length > 6) {
							page.Source = (PageSource)Enum.Parse(typeof(PageSource), array[6], true);
							page.SavedFileName = array[7];
							page.SavedDir = array[8];
						}
						// An empty tags field leaves Tags at its default instead of being decoded.
						if (array.Length > 9 && !"".Equals(array[9])) {
							page.Tags = unbase64(array[9]);
						}

						emptyModel.addPage(page);
					}
				}
                emptyModel.sortUnRead();
            } catch (FileNotFoundException) {
                return;
            } catch (Exception e) {
                throw e;
            }
        }

        private static String base64(String value) {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value.ToCharArray()));
        }

        private static string unbase64(String base64str) {
			byte[] bytes = Convert.FromBase64String(base64str);

			return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
    }
}
