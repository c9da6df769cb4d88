/*
 * Pairs a remote source location with the local file it is saved to.
 */
namespace LolaLaterList.Downloading
{
	class FileToDownload
	{
		public string remoteSourceFile;
		public string localTargetFile;		
	}
}
