/*
 * Adds a Copy item to the paste-capable text box that puts the current selection on the clipboard.
 * Copy is added before the base Paste item, so it appears first in the menu.
 */
using System;
using System.Windows.Forms;
using LolaLaterList.Sys;

namespace LolaLaterList.Controls
{
	public class PCTextBox : PTextBox
	{
		
		protected override void addMenuItems(ContextMenu menu)
		{
			menu.MenuItems.Add(createCopyItem());
			base.addMenuItems(menu);
		}
		
		protected MenuItem createCopyItem()
		{
			MenuItem copyItem = new MenuItem();
			copyItem.Text = "Copy";
			copyItem.Click += new System.EventHandler(copyItem_Click);
			return copyItem;
		}
		
		private void copyItem_Click(object sender, EventArgs e)
		{
			String mySelection = this.SelectedText;		    
			// An empty selection leaves the clipboard as it was.
			if (!mySelection.Equals("")){
                ClipBoard.setText(mySelection);
			}
		}
	}
}
