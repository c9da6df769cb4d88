using System;
using System.Windows.Forms;

namespace LolaLaterList.Sys
{
	public class ClipBoard
	{
		/// <summary>
		/// Gives "" when the clipboard holds no text, never null.
		/// </summary>
		public static String getText()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data != null && data.GetDataPresent(DataFormats.Text)){
				return (String)data.GetData(DataFormats.Text);
			}
			return "";
		}

		public static void setText(String text)
		{
			Clipboard.SetDataObject(text, true);
		}
	}
}
