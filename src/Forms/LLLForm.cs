/*
 * Base form for the app's screens that gives them a shared title and two virtual hooks. Subclasses
 * override the hooks to react when sync or download state changes.
 */
using LolaLaterList.Sys;
using System.Windows.Forms;
using LolaLaterList.Downloading;


namespace LolaLaterList.Forms
{
	public class LLLForm : Form
	{
		private delegate void DownloadChangeHandler(RilPage page, bool enabled);
		private delegate void SyncChangeHandler(bool enabled);

		public LLLForm()
		{
			this.Text = "LolaLaterList";
		}

		protected virtual void syncChangeControls(bool enabled)
		{}
		
		protected virtual void downloadChangeControls(RilPage page, bool enabled)
		{}		
		
		/// <summary>
		/// Called from worker threads; the change runs on the form's own UI thread.
		/// </summary>
		public void downloadThreadChangeControls(RilPage page, bool enabled)
		{
			if (InvokeRequired){
				// BeginInvoke queues the call on the form's thread and returns at once, so the
				// worker thread does not wait for the UI update.
				BeginInvoke(new DownloadChangeHandler(downloadChangeControls), new object[] { page, enabled });
			}else{
				downloadChangeControls(page, enabled);
			}
		}

		public void syncThreadChangeControls(bool enabled)
		{
			if (InvokeRequired){
				BeginInvoke(new SyncChangeHandler(syncChangeControls), new object[] { enabled });
			}else{
				syncChangeControls(enabled);
			}
		}
	}
}
