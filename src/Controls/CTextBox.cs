/*
 * Text box whose context menu holds only Copy, because this override does not call the base and so
 * adds no Paste item.
 */
using LolaLaterList.Sys;
using System.Windows.Forms;

namespace LolaLaterList.Controls
{
	public class CTextBox : PCTextBox
	{
		protected override void addMenuItems(ContextMenu menu)
		{
			menu.MenuItems.Add(createCopyItem());
		}
	}
}
