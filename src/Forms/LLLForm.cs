using LolaLaterList.Sys;
using System.Windows.Forms;
using LolaLaterList.Downloading;


namespace LolaLaterList.Forms
{
	public class LLLForm : Form
	{
		public LLLForm()
		{
			this.Text = "LolaLaterList";
		}

		/// <summary>
		/// Empty by default. Forms override these to enable or disable their controls.
		/// </summary>
		protected virtual void syncChangeControls(bool enabled)
		{}
		
		protected virtual void downloadChangeControls(RilPage page, bool enabled)
		{}		
		
	}
}
