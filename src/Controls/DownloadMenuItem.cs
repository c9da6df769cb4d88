/*
 * Menu item that toggles a page's download. Its label follows the status of the page passed to
 * updateText. A click acts on whatever page its IPageContainer returns at that moment: it starts a
 * download for a page not downloaded, stops one in progress, and deletes the saved copy once the
 * page is downloaded.
 */
using System;
using LolaLaterList.Sys;
using System.Windows.Forms;

namespace LolaLaterList.Controls
{
	public class DownloadMenuItem : MenuItem
	{
		private const string DOWNLOAD_PAGE = "Download page";
		
		private IPageContainer pageContainer;
		
		public DownloadMenuItem(IPageContainer pageContainer, RilPage page) : base()
		{
			this.pageContainer = pageContainer;
			updateText(page);
			this.Click += new System.EventHandler(DownloadMenuItem_Click);
		} 
		
		public void updateText(RilPage page){
			// A null page, or a status not listed below, leaves the current text unchanged.
			if (page != null){
				switch (page.DownloadStatus)
				{
				    case DownloadStatus.NotDownloaded:
				    		this.Text = DOWNLOAD_PAGE;
				    		break;
				    case DownloadStatus.Downloading:
				    		this.Text = "Stop download";
				    		break;
				    case DownloadStatus.Downloaded:
				    		this.Text = "Remove download";
				    		break;
				}
			}
		}
		
		private void DownloadMenuItem_Click(object sender, EventArgs e)
		{
			RilPage pageToDownload = pageContainer.getContainedPage();	
			// When the container holds no page, the click does nothing.
			if (pageToDownload != null)
			{
				switch (pageToDownload.DownloadStatus)
				{
				    case DownloadStatus.NotDownloaded: 
				    		Threading.startDownload(pageToDownload);
				    		break;
				    case DownloadStatus.Downloading:
				    		Threading.stopDownload(pageToDownload);
				    		break;
				    case DownloadStatus.Downloaded:
				    		LolaLaterList.removeSavedPage(pageToDownload);
				    		break;
				}
			}
		}
		
	}
}
