/*
 * Single-instance about screen that lays out centered text labels down the form and rebuilds them
 * whenever the form is resized. instance() creates the form on first use and returns the same
 * object afterwards.
 */
using System;
using LolaLaterList.Sys;
using System.Windows.Forms;
using System.Drawing;

namespace LolaLaterList.Forms
{
	public class AboutForm : LLLForm
	{

		private static AboutForm form;
		private Font fntBig;
	   
		public static AboutForm instance()
		{
			if (form == null)
			{
				form = new AboutForm();
			}
			return form;
		} 
	        		
		private AboutForm() : base()
		{
			CustomInitializeComponent();
			this.Resize += new EventHandler(AboutForm_Resize);
		}
		
		private int addLabel(Graphics g, String text, Font font, int posY)
		{
			Label l = new Label();
			l.TextAlign = ContentAlignment.TopCenter;
			l.Text = text;
			l.Font = font;
			Controls.Add(l);
			
			SizeF s = g.MeasureString(text, font);
			// Rows are the measured text width divided by the label's current width, plus one.
			// Example: text 300 wide in a label 100 wide gives 4 rows, so the height is four line
			// heights.
			int rows = (int)s.Width/l.Width+1;
			
			l.Height = (int)s.Height*rows;
			// As wide as the text but no wider than the form, so longer text wraps.
			l.Width = Math.Min((int)s.Width+1, this.ClientSize.Width);
			
			Point p;
			p = new Point();

			// Half of the client width left over beside the label goes on each side.
			p.X = (this.ClientSize.Width-l.Size.Width)/2; 
			p.Y = posY;			
			l.Location = p;
			
			return posY + l.Height;
		}
		
		private void AboutForm_Resize(Object sender, EventArgs e){
			// Clears and disposes the old labels and rebuilds them so they are centered for the new size.
			Control[] labels = new Control[Controls.Count];
			Controls.CopyTo(labels, 0);
			Controls.Clear();
			foreach (Control label in labels)
				label.Dispose();
			CustomInitializeComponent();
		}
		
		private void CustomInitializeComponent()
		{
			SuspendLayout();			
			int labelVerticalMargin1 = (int) (this.Size.Height*0.1);
			int labelVerticalMargin2 = (int) (this.Size.Height*0.05);
			
			Font fnt = this.Font;
			Graphics gra = this.CreateGraphics();
			if (fntBig != null)
				fntBig.Dispose();
			fntBig = new Font(fnt.Name, (float) (fnt.Size+2), FontStyle.Bold);
			
			labelVerticalMargin1 = addLabel(gra, "LolaLaterList-0.2.1", fntBig, labelVerticalMargin1);
			labelVerticalMargin1 = addLabel(gra, "Freeware ReadItLater client for Windows Mobile", fnt, labelVerticalMargin1+labelVerticalMargin2);
			labelVerticalMargin1 = addLabel(gra, "2011", fnt, labelVerticalMargin1);
			gra.Dispose();
			
			Menu = new MainMenu();
			
			ResumeLayout(true);
		}
	}
}
