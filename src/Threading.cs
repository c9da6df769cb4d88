using System;
using System.Collections;
using System.Threading;
using LolaLaterList.Downloading;
using LolaLaterList.Ril;

namespace LolaLaterList
{
	/// <summary>
	/// Runs the sync and the page downloads, each on a background thread, and reports their
	/// steps to the open forms.
	/// </summary>
	public class Threading
	{
		private static Thread syncThread;
		// RilPage to the Thread downloading it
		private static Hashtable downloadThreads = new Hashtable();
		// A start waits until its thread is inside the try, so a stop cannot skip the finally that
		// reports it.
		private static AutoResetEvent started = new AutoResetEvent(false);

		public static bool syncInProgress()
		{
			return syncThread != null;
		}

		public static bool threadsInProgress()
		{
			return syncInProgress() || downloadThreads.Count > 0;
		}

		public static bool threadsInProgress(RilPage page)
		{
			return syncInProgress() || downloadThreads.ContainsKey(page);
		}

		public static void startDownload(RilPage page)
		{
			page.DownloadStatus = DownloadStatus.Downloading;
			Thread thread = new Thread(new ParameterizedThreadStart(download));
			thread.IsBackground = true;
			lock (downloadThreads){
				downloadThreads[page] = thread;
			}
			LolaLaterList.updateUI4download("Downloading: " + page.Title, false, page);
			thread.Start(page);
			started.WaitOne();
		}

		/// <summary>
		/// The download thread itself deletes what it wrote and reports the stop.
		/// </summary>
		public static void stopDownload(RilPage page)
		{
			Thread thread = (Thread)downloadThreads[page];
			if (thread != null){
				thread.Abort();
			}
		}

		private static void download(Object pageObject)
		{
			RilPage page = (RilPage)pageObject;
			String status = "";
			try{
				started.Set();
				WebPageDownloader.downloadPage(page);
				page.SavedDir = MobileConfiguration.SaveDir;
				page.DownloadStatus = DownloadStatus.Downloaded;
				LolaLaterList.model.ModelChanged = true;
				status = "Downloaded: ";
			}catch (Exception e){
				removeWritten(page);
				if (isStop()){
					status = "Download stopped: ";
				}else{
					Log.logError(e);
					status = "Download failed: ";
				}
			}finally{
				lock (downloadThreads){
					downloadThreads.Remove(page);
				}
				LolaLaterList.updateUI4download(status + page.Title, !threadsInProgress(), page);
			}
		}

		/// <summary>
		/// A stop aborts the thread; inside a request the abort may come wrapped in another
		/// exception, or be lost from it, so the thread's state tells.
		/// </summary>
		private static bool isStop()
		{
			return (Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0;
		}

		private static void removeWritten(RilPage page)
		{
			// SavedFileName is set only once the file is created.
			if (!page.SavedFileName.Equals("")){
				LocalPageHelper.removeSavedPage(page);
			}
			page.DownloadStatus = DownloadStatus.NotDownloaded;
		}

		public static void startSync()
		{
			syncThread = new Thread(new ThreadStart(sync));
			syncThread.IsBackground = true;
			LolaLaterList.updateUI4sync("Sync in progress", "Stop sync", false);
			syncThread.Start();
			started.WaitOne();
		}

		public static void stopSync()
		{
			Thread thread = syncThread;
			if (thread != null){
				thread.Abort();
			}
		}

		private static void sync()
		{
			String status = "Sync finished";
			try{
				started.Set();
				LolaLaterListModel model = LolaLaterList.model;
				String user = MobileConfiguration.User;
				String pass = MobileConfiguration.Password;

				RilConnection.sendRequest(new AuthRequest(user, pass));
				RilConnection.sendRequest(new SendRequest(user, pass, model.LocalPages, model.ReadPages));
				// The local pages already read were sent, so they are not kept.
				model.clearLocalPages(true);

				GetRequest getRequest = new GetRequest(user, pass, MobileConfiguration.Since);
				ArrayList rilPages = (ArrayList)RilConnection.sendRequest(getRequest);
				foreach (RilPage page in rilPages){
					RilPage localPage = model.getLocalPage(page.PageUrl);
					RilPage oldPage = (RilPage)model.AllPages[page.Id];
					if (localPage != null){
						model.applyRilPage(localPage, page);
					}else if (oldPage != null && !oldPage.Read){
						if (page.Read){
							model.removeUnreadPage(oldPage);
						}else{
							model.updateUnreadPage(oldPage, page);
						}
					}else if (oldPage == null && !page.Read){
						model.addPage(page);
					}
				}
				model.sortUnRead();
				MobileConfiguration.Since = getRequest.getSince();
				LolaLaterList.saveLocalData();
			}catch (Exception e){
				if (isStop()){
					status = "Sync stopped";
				}else{
					Log.logError(e);
					status = "Sync failed";
				}
			}finally{
				syncThread = null;
				LolaLaterList.updateUI4sync(status, "Sync", true);
			}
		}
	}
}
