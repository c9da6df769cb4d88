/*
 * Text box that builds its own context menu with a Paste item. addMenuItems is the virtual hook
 * that subclasses override to add or replace items. The base constructor calls it, so an override
 * runs before the subclass constructor body.
 */
using System;
using System.Text;
using System.Windows.Forms;
using LolaLaterList.Sys;

namespace LolaLaterList.Controls
{
	public class PTextBox : TextBox
	{
		public PTextBox() : base()
		{
			ContextMenu contextMenu = new ContextMenu();
			this.ContextMenu = contextMenu;
			addMenuItems(contextMenu);
		}
	
		protected virtual void addMenuItems(ContextMenu menu)
		{
			menu.MenuItems.Add(createPasteItem());
		}
		
		protected MenuItem createPasteItem()
		{
			MenuItem pasteItem = new MenuItem();
			pasteItem.Text = "Paste";
			pasteItem.Click += new System.EventHandler(pasteItem_Click);
			return pasteItem;
		}
		
		private void pasteItem_Click(object sender, EventArgs e)
		{			
		    String clip = ClipBoard.getText();
		    
		    if (!clip.Equals("")){
			    int selectionStart = this.SelectionStart;
			    int selectionLength = this.SelectionLength;
			    String text = this.Text;
			    StringBuilder sb = new StringBuilder();
			    // The clipboard text replaces the selection. Example: text "abcdef", selection
			    // start 2 and length 2, and clip "XY" give "abXYef" with the caret at 4.
			    sb.Append(text.Substring(0, selectionStart));
			    sb.Append(clip);
			    sb.Append(text.Substring(selectionStart+selectionLength));
			    this.Text = sb.ToString();
			    this.SelectionStart = selectionStart + clip.Length;
		    }	            
		}
	}
}
