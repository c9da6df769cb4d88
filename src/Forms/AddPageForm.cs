using System;
using LolaLaterList.Sys;
using System.Windows.Forms;
using System.Drawing;
using LolaLaterList.Controls;

namespace LolaLaterList.Forms
{
	public class AddPageForm : LLLForm
	{		
		private const string HTTP_PREFIX = "http://";
		
		private PCTextBox pageUrlBox;
		private PCTextBox titleBox;
		private Label pageLabel;
		private Label titleLabel;
		private CheckBox autosync;

		public AddPageForm() : base()
		{
			InitializeComponent();
			Resize +=new System.EventHandler(AddPageForm_Resize);
			Activated += new System.EventHandler(AddPageForm_Activated);
			// Runs the layout once so the controls are placed before the first resize event.
			AddPageForm_Resize(this, null);
		}
		
		private void InitializeComponent()
		{
		    ControlsHelper.createAddLabel(this, ref pageLabel, "New page URL");
		    ControlsHelper.createAddPCTextBox(this, ref pageUrlBox, "");
		    
		    ControlsHelper.createAddLabel(this, ref titleLabel, "New page title");
		    ControlsHelper.createAddPCTextBox(this, ref titleBox, "");
		    
		    ControlsHelper.createAddCheckbox(this, ref autosync, "Sync after addition", MobileConfiguration.AdditionAutosync);

		    Menu = new MainMenu();		    
			MenuItem addMenu = new MenuItem();
			addMenu.Text = "Add";
			addMenu.Click += new System.EventHandler(addMenu_Click);

     	    MenuItem cancelMenu = new MenuItem();
     	    cancelMenu.Text = "Cancel";
			cancelMenu.Click += new System.EventHandler(cancelMenu_Click);

			Menu.MenuItems.Add(addMenu);
			Menu.MenuItems.Add(cancelMenu);
		}
		
		private void AddPageForm_Resize(Object sender, EventArgs e)
		{
			Size formSize = this.Size;
			int width = (int) (formSize.Width * 0.9);
			int posX = (int) (formSize.Width * 0.05);
			int posY = posX;
			// Rows use the text box's own height, so the layout follows the font rather than a
			// fixed number.
			int height = pageUrlBox.Size.Height;
			int diffY = height / 5;
			Point p = new Point(posX, posY);
			Size s = new Size(width, height);
			
			ControlsHelper.assignLParams(ref pageLabel, p, s);
			ControlsHelper.recalculatePointY(ref p, diffY, height, 1);
			ControlsHelper.assignTParams(pageUrlBox, p, s);
			
			ControlsHelper.recalculatePointY(ref p, diffY, height, 1);
			ControlsHelper.assignLParams(ref titleLabel, p, s);
			ControlsHelper.recalculatePointY(ref p, diffY, height, 1);
			ControlsHelper.assignTParams(titleBox, p, s);
			
			ControlsHelper.recalculatePointY(ref p, diffY, height, 1);
			ControlsHelper.assignCParams(ref autosync, p, s);
		}

		private void AddPageForm_Activated(Object sender, EventArgs e)
		{
			if (MobileConfiguration.MonitorClipboard){
				String clip = ClipBoard.getText();
				// Clipboard text is used only when the URL box is still blank, so a URL the user
				// already typed is not overwritten.
				if ((!clip.Equals("")) && (pageUrlBox.Text.Trim().Equals(""))){
					try
		            {
		                Uri myUri = new Uri(clip);
		                pageUrlBox.Text = myUri.AbsoluteUri;
						titleBox.Text = myUri.PathAndQuery;
		            }
		            catch(Exception)
		            {
						pageUrlBox.Text = HTTP_PREFIX + clip;
		            }
				}			
			}

			if (pageUrlBox.Text.Trim().Equals("")){
				pageUrlBox.Text = HTTP_PREFIX;
			}
			
			pageUrlBox.SelectionStart = pageUrlBox.Text.Length;
		}		
				
		private void addMenu_Click (object sender, EventArgs e)
		{			
			String trimmedUrl = pageUrlBox.Text.Trim();
			String trimmedTitle = titleBox.Text.Trim();
			if (!Uri.IsWellFormedUriString(trimmedUrl, UriKind.Absolute)){
				MessageBox.Show("Incorrect URL", "LolaLaterList");
				return;
			}else if (trimmedTitle.Equals("")){
				MessageBox.Show("Title missing", "LolaLaterList");
				return;
			}else{
				// The normalized AbsoluteUri is both compared against existing pages and stored.
				// For example, an uppercase scheme or host is lowercased and an empty path becomes
				// "/".
				trimmedUrl = new Uri(trimmedUrl).AbsoluteUri;
			}
			
			foreach (RilPage page in LolaLaterList.model.AllPages.Values){
				if (page.PageUrl.Equals(trimmedUrl))
				{
					MessageBox.Show("Page already on list", "LolaLaterList");
					return;
				}
				
			}
			LolaLaterList.model.createAddLocalPage(trimmedUrl, trimmedTitle);
			if (autosync.Checked){
				LolaLaterList.mainListForm.syncMenu_Click(this, null);
			}		
			Close();
		}
				
		private void cancelMenu_Click (object sender, EventArgs e)
		{
			Close();
		}
		
		
	}
}
