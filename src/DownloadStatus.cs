/*
 * States a page's saved copy goes through: none, running, saved.
 */
namespace LolaLaterList
{
	public enum DownloadStatus
	{
		NotDownloaded,
		Downloading,
		Downloaded
	}
}
