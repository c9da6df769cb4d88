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
			// CodeBase is the location of the running assembly; only its directory part is
			// returned.
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
		}
	}
}
