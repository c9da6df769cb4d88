/*
 * Shows one page's details in read-only, copyable boxes. Its menu marks the page read or unread,
 * downloads it or removes its saved copy, and opens it in a configured browser. The form is its
 * own IPageContainer, so the download item acts on this form's page. Through the LLLForm
 * overrides, sync notices enable or disable the model-changing items, and download notices for
 * this page refresh the saved-file row, the download label and the browser items.
 */
using System;
using LolaLaterList.Sys;
using System.Windows.Forms;
using System.Drawing;
using LolaLaterList.Controls;
using LolaLaterList.Downloading;

namespace LolaLaterList.Forms
{
	public class DetailsForm : LLLForm, IPageContainer
	{
		private RilPage page;
		private Label urlLabel;
		private Label pageTitleLabel;
		private Label addedUpdatedLabel;
		private Label tagsLabel;
		private Label savedToLabel;
		private CTextBox urlBox;
		private CTextBox pageTitleBox;
		private CTextBox addedUpdatedBox;
		private CTextBox tagsBox;
		private CTextBox savedToBox;
		private MenuItem markItem;
		private MenuItem menuMenu;
		private DownloadMenuItem downloadMenu;
		
		public DetailsForm(RilPage page, bool modelOpsEnabled)
		{
			this.page = page;
			// AutoScroll lets the stacked rows scroll when they are taller than the form.
			AutoScroll = true;
			// The controls must exist before the layout call below reads urlBox's height.
			CustomInitializeComponents();
			Resize +=new System.EventHandler(DetailsForm_Resize);
			DetailsForm_Resize(this, null);
			// The menu must exist before syncChangeControls, which touches markItem and
			// downloadMenu.
			Menu = createMenu();
			syncChangeControls(modelOpsEnabled);			
		}
		
		protected override void syncChangeControls(bool enabled)
		{
			markItem.Enabled = enabled;
			downloadMenu.Enabled = enabled;
		}

		protected override void downloadChangeControls(RilPage page, bool enabled) 
		{			
			// Notices for other pages are ignored. The comparison is by reference, so only this
			// exact page object matches.
			if (page == this.page){
				showFileInfo(page);
				downloadMenu.updateText(page);
				BrowserMenuItemList.updateBrowserItems(menuMenu.MenuItems, page);
			}
		}

		public RilPage getContainedPage(){ return page;}
		
		private void CustomInitializeComponents()
		{
			ControlsHelper.createAddLabel(this, ref urlLabel, "Page URL");
			ControlsHelper.createAddLabel(this, ref pageTitleLabel, "Page title");
			// Pages whose Source is PageSource.Ril get the server-update caption; any other source
			// gets "Added locally".
			ControlsHelper.createAddLabel(this, ref addedUpdatedLabel, page.Source == PageSource.Ril ? "Latest update at RIL server" : "Added locally");
			ControlsHelper.createAddLabel(this, ref tagsLabel, "Tags");

			ControlsHelper.createAddCTextBox(this, ref urlBox, page.PageUrl, true);
			ControlsHelper.createAddCTextBox(this, ref pageTitleBox, page.Title, true);
			ControlsHelper.createAddCTextBox(this, ref tagsBox, page.Tags, true);

			ControlsHelper.createAddLabel(this, ref savedToLabel, "Page saved to file");
		    // The saved-to box starts empty; showFileInfo fills it and shows it only for
		    // downloaded pages.
		    ControlsHelper.createAddCTextBox(this, ref savedToBox, "", true);
		    
		    DateTime updated = TimeStamp.TimeStamp2DateTime(page.Updated);

		    ControlsHelper.createAddCTextBox(this, ref addedUpdatedBox, updated.ToLongDateString() + ", " + updated.ToLongTimeString(), true);
		}


		private void DetailsForm_Resize(Object sender, EventArgs e)
		{
			// The label share is 85% and the second column's share is 0, so only point1 and size1
			// are used and each label and its box share one column.
			LabelTextBoxControler controler = new LabelTextBoxControler(this.Size, 0.85, 0.0, urlBox.Size.Height);
			
			ControlsHelper.assignLParams(ref urlLabel, controler.point1, controler.size1);
			// A label sits one row above its box (multiplier 1), and each new field starts two
			// rows further down (multiplier 2), which leaves a blank row between fields. Example
			// with height 20 and diffY 4: label at Y, box at Y+24, next label at Y+68.
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(urlBox, controler.point1, controler.size1);
			
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 2);
			ControlsHelper.assignLParams(ref pageTitleLabel, controler.point1, controler.size1);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(pageTitleBox, controler.point1, controler.size1);
			
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 2);
			ControlsHelper.assignLParams(ref addedUpdatedLabel, controler.point1, controler.size1);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(addedUpdatedBox, controler.point1, controler.size1);
			
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 2);
			ControlsHelper.assignLParams(ref tagsLabel, controler.point1, controler.size1);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(tagsBox, controler.point1, controler.size1);
			
			
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 2);
			ControlsHelper.assignLParams(ref savedToLabel, controler.point1, controler.size1);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(savedToBox, controler.point1, controler.size1);
			
			// The visibility of the saved-file row is applied again after every layout.
			showFileInfo(page);
		}
		
		private void showFileInfo(RilPage page)
		{
		    if (page.DownloadStatus == DownloadStatus.Downloaded){
				savedToLabel.Visible = true;
				// The full path is rebuilt from SavedFileName under the configured save directory.
				savedToBox.Text = LocalPageHelper.getPageFilePath(page.SavedFileName);
				savedToBox.Visible = true;
		    }else{
				savedToLabel.Visible = false;
				savedToBox.Visible = false;				
		    }		   
		}
		
		
		private MainMenu createMenu()
		{
			MainMenu mm = new MainMenu();			
			this.menuMenu = new MenuItem();
			menuMenu.Text = "Menu";
			menuMenu.Popup += new System.EventHandler(menuMenu_Popup);
			
			MenuItem menuClose = new MenuItem();
			menuClose.Text = "Close";
			menuClose.Click += new System.EventHandler(closeMenu_Click);
			
			mm.MenuItems.Add(menuMenu);
			mm.MenuItems.Add(menuClose);

			this.markItem = new MenuItem();
			markItem.Click += new System.EventHandler(markItem_Click);
			menuMenu.MenuItems.Add(markItem);
			
			menuMenu.MenuItems.Add(ControlsHelper.createSeparatorMenu());
			this.downloadMenu = new DownloadMenuItem(this, page);
			menuMenu.MenuItems.Add(downloadMenu);
			menuMenu.MenuItems.Add(ControlsHelper.createSeparatorMenu());
						
			BrowserMenuItemList.addBrowserItems(menuMenu.MenuItems, new EventHandler(browserMenu_Click));
			// The browser items are set for the page's current download status at once, before any
			// download notice arrives.
			BrowserMenuItemList.updateBrowserItems(menuMenu.MenuItems, page);
			
			return mm;		    
		}

		private void closeMenu_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void markItem_Click(object sender, EventArgs e)
		{
			// The result of changePage is handed to the main list form so it can refresh its tabs.
			LolaLaterList.mainListForm.updateTabsContent(LolaLaterList.model.changePage(this.page));
		}

		private void menuMenu_Popup(object sender, EventArgs e){
			 // The text is set each time the menu opens, so it reflects read-state changes made
			 // after the menu was built.
			 markItem.Text = "Mark as " + (page.Read ? "unread" : "read");
		}
		
		private void browserMenu_Click(object sender, EventArgs e){
			// The sender is the clicked BrowserMenuItem, which carries the browser name used to
			// open the page.
			BrowserMenuItem origin = (BrowserMenuItem) sender;
			try
			{			
				LolaLaterList.openPageInBrowser(page, origin.BrowserName);
			}catch(Exception){
				MessageBox.Show("Page could not be opened with " + origin.BrowserName, "LolaLaterList");
			}
		}

	}
}
