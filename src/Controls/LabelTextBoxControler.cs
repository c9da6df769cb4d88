/*
 * Computes positions and sizes for a label and a text box placed side by side at the top of a
 * control. It exposes them as public fields that callers move down row by row.
 */
using LolaLaterList.Sys;
using System.Drawing;

namespace LolaLaterList.Controls
{
	public class LabelTextBoxControler
	{
		
		public System.Drawing.Point point1;
		public System.Drawing.Point point2;
		public System.Drawing.Size size1;
		public System.Drawing.Size size2;
		public int itemHeight;
		public int diffY;
		
		private double DefaultMarginPercentage = 0.05;
		
		public LabelTextBoxControler(Size controlSize, double labelWidthPercentage, double textBoxWidthPercentage, int defaultHeight)
		{
			int width1 = (int) (controlSize.Width * labelWidthPercentage);
			int width2 = (int) (controlSize.Width * textBoxWidthPercentage);
			// Example: control width 240, label share 0.85 and height 20 give a margin of 12, a
			// label width of 204, a row gap of 4 and a second point at X=2*12+204=228.
			diffY = defaultHeight / 5;
			int posX = (int) (controlSize.Width*DefaultMarginPercentage);
			int posX2 = 2 * posX  + width1;
			int posY = posX;
			itemHeight = defaultHeight;
			point1 = new Point(posX, posY);
			point2 = new Point(posX2, posY);
			size1 = new Size(width1, defaultHeight);
			size2 = new Size(width2, defaultHeight);
		}
	}
}
