/*
 * Shows one page list as a tab with a search box, a search button and a list box of numbered page
 * labels. The tab shares the ArrayList passed in with the model and shows either that list or a
 * filtered copy made by the model's search; displayedList picks which one, and every index taken
 * from the list box is looked up in it. A context menu, rebuilt whenever the list changes, opens
 * the selected page in a browser, downloads it, shows its details or moves it to the other list
 * through the model and the main form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using LolaLaterList.Controls;
using LolaLaterList.Downloading;

namespace LolaLaterList
{
	public class RilTabPage : TabPage, IPageContainer
	{
		private String searchString = "";
		private SearchByCriterion searchCriterion = SearchByCriterion.TitleUrlIncl;
		
		private String name;
		private String menuName;
		
		/// <summary>
		/// Same list object the model holds, so pages added or moved there appear on the next
		/// updateContent.
		/// </summary>
		private ArrayList allPagesList;
		private ArrayList searchedPagesList;
			
		private ListBox pageListBox;	
		private MenuItem markMenu;
		private TextBox searchTextBox;
		private Button searchButton;
		
		DownloadMenuItem downloadMenu;
	
		public RilTabPage (String name, String menuName, ArrayList list)
		{
			this.name = name;
			this.allPagesList = list;
			searchedPagesList = new ArrayList ();
			this.menuName = menuName;
			
			updateName ();
			
			pageListBox = new ListBox ();
			searchButton = new Button ();
			searchButton.Text = "Search";
			searchButton.Click += searchButton_Click;
			searchTextBox = new PCTextBox ();
			searchTextBox.KeyDown += searchTextBox_KeyDown;
			
			// Labels are numbered from 1, while list box indexes start at 0.
			int i = 1;
			foreach (RilPage p in list) {
				pageListBox.Items.Add (page2item (i, p));
				++i;
			}
			
			pageListBox.ContextMenu = prepareContextMenu (list);
			
			pageListBox.SelectedIndexChanged += pageListBox_SelectedIndexChanged;
			pageListBox.SelectedValueChanged += pageListBox_SelectedValueChanged;
			
			this.Controls.Add (searchTextBox);
			this.Controls.Add (searchButton);
			this.Controls.Add (pageListBox);

			this.Resize += alignElements;
		}
		
		public RilPage getContainedPage ()
		{
			// -1 means no selection, and the index is also checked against the displayed list's
			// count before use.
			int selectedItem = pageListBox.SelectedIndex;
			ArrayList pagesToWorkWith = displayedList ();
			RilPage page = null;
			if (selectedItem != -1 && selectedItem < pagesToWorkWith.Count) {
				page = (RilPage)pagesToWorkWith [selectedItem];
			}
			
			return page;
		}
		
		void pageListBox_SelectedIndexChanged (object sender, EventArgs e)
		{
			RilPage selectedPage = getContainedPage ();
			if (selectedPage != null) {
				updateContextMenuItems (selectedPage);	
			}
		}
		
		private void pageListBox_SelectedValueChanged (object sender, EventArgs e)
		{
			pageListBox_SelectedIndexChanged (sender, e);
		}
		
		private void updateContextMenuItems (RilPage page)
		{
			// Downloads are blocked while a sync runs; the browser items are refreshed for the
			// chosen page.
			downloadMenu.Enabled = !Threading.syncInProgress ();
			downloadMenu.updateText (page);
			
			if (pageListBox.ContextMenu != null) {
				BrowserMenuItemList.updateBrowserItems (pageListBox.ContextMenu.MenuItems, page);
			}
		}
		
		/// <summary>
		/// Lays out the search text box over 75% of the width, the button over the remaining 25% to
		/// its right, and the list box below them filling the rest. For a 240 by 300 tab with a
		/// 20-high text box: the text box is 180 wide at x 0, the button 60 wide at x 180, and the
		/// list box sits at y 20 with height 280. defaultMargin is an empty Size, so every margin
		/// is zero.
		/// </summary>
		public void alignElements (Object sender, EventArgs e)
		{
			Size tabPageSize = this.Size;
			int textHeight = searchTextBox.Size.Height;
			
			Size defaultMargin = new Size ();

			Size searchTextSize = new Size (); 
			searchTextSize.Height = textHeight;
			searchTextSize.Width = (int)(tabPageSize.Width * 0.75);
			
			searchTextBox.Size = searchTextSize;
			searchTextBox.Location = new Point (defaultMargin.Width,
				0);
				
			pageListBox.Location = new Point (0, searchTextSize.Height);
			Size pageListSize = new Size ();
			pageListSize.Width = tabPageSize.Width;
			pageListSize.Height = tabPageSize.Height - searchTextSize.Height;
				
			pageListBox.Size = pageListSize;
			
			Size searchButtonSize = new Size ();
			searchButtonSize.Width = (int)(tabPageSize.Width * 0.25);
			searchButtonSize.Height = searchTextSize.Height;
			
			searchButton.Size = searchButtonSize;
			searchButton.Location = new Point (searchTextSize.Width +
				defaultMargin.Width,
			   0);
		}
	
		public void updateContent (int startIdx)
		{
			// While a search is active, the filter is rerun on the current list and redrawn from
			// the top, ignoring startIdx.
			if (searchPerformed ()) {
				searchedPagesList = LolaLaterList.model.search 
					(allPagesList, searchString, searchCriterion);
				updateContentWithList (searchedPagesList, 0);
			} else {
				updateContentWithList (allPagesList, startIdx);
			}
		}		

		
		private void searchTextBox_KeyDown (Object sender, KeyEventArgs e)
		{
			switch (e.KeyCode) {
			// Enter runs the search; Escape clears the text, which ends the search and shows the
			// full list again.
			case Keys.Return:
				doSearch ();
				break;
			case Keys.Escape:
				searchTextBox.Text = "";
				doSearch ();
				break;
			default:	
				break;
			}
		}

		public void updateItem (RilPage page)
		{
			ArrayList pagesToWorkWith = displayedList ();

			// List box rows line up with the displayed list, so the page's index there is its row;
			// a page that is not shown is ignored.
			int pageIdx = pagesToWorkWith.IndexOf (page);
			
			if (pageIdx != -1) {
				pageListBox.Items [pageIdx] = page2item (pageIdx + 1, page);
			}
		}
		
		/// <summary>
		/// Reuses list box rows instead of clearing them. Rows from startIdx up to the shorter
		/// length are rewritten, rows before startIdx are kept, extra pages are appended and
		/// surplus rows are removed. With 5 rows and 3 pages, rows 0 to 2 are rewritten, then
		/// RemoveAt(3) runs twice. The tab title and context menu are rebuilt afterwards.
		/// </summary>
		private void updateContentWithList (ArrayList pages, int startIdx)
		{
			SuspendLayout ();
			
			int commonLength = Math.Min (pages.Count, pageListBox.Items.Count);
			for (int i = startIdx; i < commonLength; i ++) {
				pageListBox.Items [i] = page2item (i + 1, (RilPage)pages [i]);
			}
			
			if (pages.Count >= pageListBox.Items.Count) {
				for (int j = commonLength; j < pages.Count; ++ j) {
					pageListBox.Items.Add (page2item (j + 1, (RilPage)pages [j]));
				}
			} else {
				for (int k = pageListBox.Items.Count, i = commonLength; i < k; i++) {
					// Each removal shifts later rows down, so the same index is removed k -
					// commonLength times.
					pageListBox.Items.RemoveAt (commonLength);
				}
			}
			
			updateName ();
			
			pageListBox.ContextMenu = prepareContextMenu (pages);
			
			ResumeLayout (true);
		}
		
		private String page2item (int idx, RilPage page)
		{
			// new Uri throws UriFormatException for a URL that is not absolute; only the host is
			// shown in the label.
			Uri uri = new Uri (page.PageUrl);
			System.Text.StringBuilder itemDisplayTxt = new System.Text.StringBuilder ();
			
			if (page.Source == PageSource.Local) {
				itemDisplayTxt.Append ("+");
			}
			
			// A downloaded local page third in the list gets the label "+3#) host: title"; "*"
			// takes the place of "#" while the page is downloading.
			itemDisplayTxt.Append (idx);

			if (page.DownloadStatus == DownloadStatus.Downloading) {
				itemDisplayTxt.Append ("*");
			}
			if (page.DownloadStatus == DownloadStatus.Downloaded) {
				itemDisplayTxt.Append ("#");
			}

			itemDisplayTxt.Append (") ");
			itemDisplayTxt.Append (uri.Host);
			itemDisplayTxt.Append (": ");
			itemDisplayTxt.Append (page.Title);
			
			return itemDisplayTxt.ToString ();
		}
		
		private void updateName ()
		{
			System.Text.StringBuilder nameSb = new System.Text.StringBuilder ();
			nameSb.Append (name);
			nameSb.Append (" (");
			// With name Unread this gives "Unread (3/10)" during a search with 3 matches out of
			// 10, and "Unread (10)" otherwise.
			if (searchPerformed ()) {
				nameSb.Append (searchedPagesList.Count);
				nameSb.Append ("/");
			}
			nameSb.Append (allPagesList.Count);
			nameSb.Append (")");
			this.Text = nameSb.ToString ();
		}
		
		/// <summary>
		/// Returns null for an empty list, so no menu pops up. downloadMenu and markMenu are
		/// replaced on each rebuild, and the new mark item copies the old one's Enabled state, so a
		/// disable set by changeLocalOpsMenu survives rebuilds.
		/// </summary>
		private ContextMenu prepareContextMenu (ArrayList list)
		{
			ContextMenu contextMenu = null;
			// we add menus only if there are items in the list
			if (list.Count > 0) {
				contextMenu = new ContextMenu ();
				contextMenu.Popup += contextMenu_Popup;
	
				BrowserMenuItemList.addBrowserItems (contextMenu.MenuItems, this.browserMenu_Click);
				// we need a separator; a bit awkward
				if (contextMenu.MenuItems.Count > 0) {
					contextMenu.MenuItems.Add (ControlsHelper.createSeparatorMenu ());
				}
				
				downloadMenu = new DownloadMenuItem (this, null);
				contextMenu.MenuItems.Add (downloadMenu);

				MenuItem detailsMenu = new MenuItem ();
				detailsMenu.Text = "Details";
				detailsMenu.Click += detailsItem_Click;
				contextMenu.MenuItems.Add (detailsMenu);

				contextMenu.MenuItems.Add (ControlsHelper.createSeparatorMenu ());

				MenuItem tmpMenu = markMenu;
				markMenu = new MenuItem ();
				markMenu.Text = "Mark as " + menuName;
				markMenu.Click += markMenu_Click;
				if (tmpMenu != null) {
					markMenu.Enabled = tmpMenu.Enabled;
				}
				contextMenu.MenuItems.Add (markMenu);	
			}
			return contextMenu;
		}
		
		private void contextMenu_Popup (Object sender, EventArgs e)
		{
			// Menu state is refreshed at popup time because the selection may have changed since
			// the menu was built.
			RilPage selectedPage = getContainedPage ();
			if (selectedPage != null) {
				updateContextMenuItems (selectedPage);
			}
		}
		
		public void updateContextMenu ()
		{
			pageListBox.ContextMenu = prepareContextMenu (displayedList ());
		}
		
		private void detailsItem_Click (Object sender, EventArgs e)
		{
			int idx = pageListBox.SelectedIndex;
			ArrayList pagesToWorkWith = displayedList ();

			if (idx != -1 && idx < pagesToWorkWith.Count) {
				RilPage page = (RilPage)pagesToWorkWith [idx];
				LolaLaterList.openDetailsForm (page);
			}
		}
		
		private void markMenu_Click (Object sender, EventArgs e)
		{
			int selectedItem = pageListBox.SelectedIndex;
			ArrayList pagesToWorkWith = displayedList ();

			if (selectedItem != -1 && selectedItem < pagesToWorkWith.Count) {
				RilPage page = (RilPage)pagesToWorkWith [selectedItem];

				// changePage returns the source and destination indexes the main form uses to
				// refresh both tabs.
				int[] idxes = LolaLaterList.model.changePage (page);
				LolaLaterList.mainListForm.updateTabsContent (idxes);
			}
		}
		
		private void browserMenu_Click (Object sender, EventArgs e)
		{
			int selectedItem = pageListBox.SelectedIndex;
			ArrayList pagesToWorkWith = displayedList ();

			if (selectedItem != -1 && selectedItem < pagesToWorkWith.Count) {
				
				BrowserMenuItem menuItem = (BrowserMenuItem)sender;
				RilPage page = (RilPage)pagesToWorkWith [selectedItem];
				String browserName = menuItem.BrowserName;
				
				int idxValue = selectedItem + 1;
				
				// Opening a RIL page starts a sync if that option is set and no sync runs;
				// otherwise the model is saved now if it changed and no sync is running. Any
				// exception, including a failed process start, only changes the status text.
				try {					
					LolaLaterList.openPageInBrowser (page, browserName);
					
					LolaLaterList.mainListForm.updateFormInterface ("Page " + idxValue +
						") opened with " + browserName, null);
					
					// if RIL page - sync
					if (MobileConfiguration.SyncOnRemotePageOpen && page.Source == PageSource.Ril) {
						// start threads
						if (!Threading.syncInProgress ()) {
							LolaLaterList.mainListForm.syncMenu_Click (
								this, null);
						}
					} else {
						// save model only if does not sync
						if (LolaLaterList.model.ModelChanged) {
							if (!Threading.syncInProgress ())
								LolaLaterList.saveLocalData ();
						}
					}
				} catch (Exception) {
					LolaLaterList.mainListForm.updateFormInterface ("Page " + idxValue + 
						") could not be open with " + browserName, null);
				}
			}
		}
		
		public void changeLocalOpsMenu (bool enabled)
		{
			// downloadMenu is assigned together with markMenu, so one null check covers both; both
			// stay null until a non-empty list produces a menu.
			if (markMenu != null) {
				markMenu.Enabled = enabled;
				downloadMenu.Enabled = enabled;
			}
		}
		
		private void searchButton_Click (Object sender, EventArgs e)
		{
			doSearch ();
		}
		
		private void doSearch ()
		{	
			searchString = searchTextBox.Text;
			// An empty search text ends the search: the filtered list is dropped and the full list
			// is redrawn.
			if (!searchPerformed ()) {
				searchedPagesList = new ArrayList ();
				updateContentWithList (allPagesList, 0);
			} else {
				searchedPagesList = LolaLaterList.model
					.search (allPagesList, searchString, searchCriterion);
				updateContentWithList (searchedPagesList, 0);
			}
		}
		
		private ArrayList displayedList ()
		{
			return searchPerformed () ? searchedPagesList : allPagesList;	
		}
		
		private bool searchPerformed ()
		{
			// A search counts as active whenever the stored text is non-empty; that text is read
			// from the box only on Enter, Escape or a button click.
			return !searchString.Equals ("");
		}
	}
}
