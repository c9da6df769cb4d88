using System.IO;
using System.Windows.Forms;
using Utils;
using System.Reflection;


namespace LolaLaterList
{
	public class FileProcessor
	{
		public static string getAppDirectory()
		{
			// Location is the local path of the running assembly; only its directory part is
			// returned.
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}
	}
}
