/*
 * Static helpers that forms use to create controls, add them to a parent and place them. The
 * createAdd methods construct the control, set its text and append it to the parent's Controls.
 * They write the new instance back through the ref argument so the caller's field holds it. The
 * assign methods set location and size, and the recalculate methods move a point down by one or
 * more rows.
 */
using LolaLaterList.Sys;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LolaLaterList.Controls
{
	public class ControlsHelper
	{
		
		public static void assignLParams(ref Label label, Point p, Size s){
			label.Location = p;
			label.Size = s;
		}

		public static void assignTParams(TextBox box, Point p, Size s){
			box.Location = p;
			box.Size = s;
		}
		
		public static void assignCParams(ref CheckBox box, Point p, Size s){
			box.Location = p;
			box.Size = s;
		}
		
		public static void recalculatePointY(ref Point p, int diffY, int height, int multiplier){
			// Example: Y=10, diffY=4, height=20 and multiplier=2 give 10+4+40=54. The gap diffY is
			// added once, whatever the multiplier.
			p.Y = p.Y + diffY + height * multiplier;
		}
		
		public static void recalculatePointsY(ref Point p1, ref Point p2, int diffY, int height, int multiplier){
			recalculatePointY(ref p1, diffY, height, multiplier);
			recalculatePointY(ref p2, diffY, height, multiplier);
		}
		
		public static void createAddLabel(Control control, ref Label label, String text){
			label = new Label();
			label.Text = text;
			control.Controls.Add(label);
		}

		public static void createAddCTextBox(Control control, ref CTextBox box, String text){
			box = new CTextBox();
			box.Text = text;
			control.Controls.Add(box);
		}
		
		public static void createAddCTextBox(Control control, ref CTextBox box, String text, bool Ronly){
			createAddCTextBox(control, ref box, text);
			box.ReadOnly = Ronly;
		}

		public static void createAddPTextBox(Control control, ref PTextBox box, String text){
			box = new PTextBox();
			box.Text = text;
			control.Controls.Add(box);
		}
		
		public static void createAddPCTextBox(Control control, ref PCTextBox box, String text){
			box = new PCTextBox();
			box.Text = text;
			control.Controls.Add(box);
		}

		public static void createAddCheckbox(Control control, ref CheckBox box, String text, bool boxChecked){
			box = new CheckBox();
			box.Text = text;
			box.Checked = boxChecked;
			control.Controls.Add(box);
		}

		public static MenuItem createSeparatorMenu()
		{
			MenuItem mi = new MenuItem();
			// Windows Forms draws a menu item whose text is a single hyphen as a separator line.
			mi.Text = "-";
			return mi;
		}
		
	}
}
