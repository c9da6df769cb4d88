using System;
using System.Collections;
using LolaLaterList.Downloading;

namespace LolaLaterList
{
	/// <summary>
	/// A page from the service or added locally. Saved name, directory and tags default to empty
	/// rather than null, and Source defaults to Ril.
	/// </summary>
	public class RilPage
	{
        private PageSource source = PageSource.Ril;
        private String savedFileName = "";
        private String savedDir = "";
        private String tags = "";

        private String pageUrl;
        private String title;
        private String id;
        private bool read;
        private int updated;

        private DownloadStatus downloadStatus;

        public String Tags
        {
            get { return tags; }
            set { tags = value; }
        }
        public String SavedDir
        {
            get { return savedDir; }
            set { savedDir = value; }
        }
        public String SavedFileName
        {
            get { return savedFileName; }
            set { savedFileName = value; }
        }
        public PageSource Source
        {
            get { return source; }
            set { source = value; }
        }
		/// <summary>
		/// Gets or sets the page url.
		/// </summary>
		/// <value>
		/// The page url.
		/// </value>
		public String PageUrl {
			get { return pageUrl; }
			set { pageUrl = value; }
		}
		/// <summary>
		/// Gets or sets item unique id.
		/// </summary>
		/// <value>
		/// The item id.
		/// </value>
		public String Id {
			get { return id; }
			set { id = value; }
		}
		/// <summary>
		/// Gets or sets the page title.
		/// </summary>
		/// <value>
		/// The page title.
		/// </value>
		public String Title {
			get { return title; }
			set { title = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether page is read.
		/// </summary>
		/// <value>
		/// <c>true</c> if read; otherwise, <c>false</c>.
		/// </value>
		public bool Read {
			get { return read; }
			set { read = value; }
		}
		/// <summary>
		/// Gets or sets the updated.
		/// </summary>
		/// <value>
		/// The updated.
		/// </value>
		public int Updated {
			get { return updated; }
			set { updated = value; }
		}
		
		public DownloadStatus DownloadStatus {
			get { return downloadStatus; }
			set { downloadStatus = value; }
		}
	}
	
	class RilPageComparer : IComparer
	{
		int IComparer.Compare (object o1, object o2)
		{
			RilPage x = (RilPage)o1;
			RilPage y = (RilPage)o2;
			
			// we compare in reversed way
			// the most recent pages are first, read pages are in the end
			// for RIL pages we do not have seconds resolution... so we have to resolve this based on title
			int updateTimeDiff = y.Updated - x.Updated;
			// Updated 200 against 100 gives -100, so the 200 page sorts ahead. Ties fall back to
			// ascending title order, and a null title on x throws.
			if (updateTimeDiff == 0) {
				updateTimeDiff = x.Title.CompareTo (y.Title);
			}
			return updateTimeDiff;
		}
	}
}
