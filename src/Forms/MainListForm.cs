/*
 * Builds the main window over the model's unread and read lists and routes its menus: Sync starts
 * or stops the sync in Threading, Add page and Settings open modal dialogs and refresh the tabs
 * after they close, and closing the window saves the local data. syncChangeControls and
 * downloadChangeControls are this form's LLLForm overrides. The first turns off the tabs' local
 * operations, Add page and Settings while a sync runs, and shows both tabs again from the top when
 * it ends. The second redraws the page in both tabs and turns Sync off while a download runs.
 */
using System;
using System.Windows.Forms;

namespace LolaLaterList.Forms
{
	/// <summary>
	/// The main window: the Unread and Read tabs over the model's lists, a status line and the
	/// main menu.
	/// </summary>
	public class MainListForm : LLLForm
	{
		/// <summary>
		/// Has the same signature as updateFormInterface, so that method can queue itself through
		/// BeginInvoke.
		/// </summary>
		private delegate void InterfaceHandler(String statusText, String syncMenuName);

		private TabControl tabControl;
		private RilTabPage unreadTab;
		private RilTabPage readTab;
		private Label statusLabel;
		private MenuItem syncMenu;
		private MenuItem addMenu;
		private MenuItem settingsMenu;

		public MainListForm(LolaLaterListModel model) : base()
		{
			unreadTab = new RilTabPage("Unread", "read", model.UnreadPages);
			readTab = new RilTabPage("Read", "unread", model.ReadPages);

			tabControl = new TabControl();
			tabControl.Dock = DockStyle.Fill;
			tabControl.TabPages.Add(unreadTab);
			tabControl.TabPages.Add(readTab);

			statusLabel = new Label();
			statusLabel.Dock = DockStyle.Bottom;

			Controls.Add(tabControl);
			Controls.Add(statusLabel);

			Menu = createMenu();
			Closed += new EventHandler(MainListForm_Closed);
		}

		private MainMenu createMenu()
		{
			MainMenu mm = new MainMenu();
			syncMenu = new MenuItem();
			syncMenu.Text = "Sync";
			syncMenu.Click += new EventHandler(syncMenu_Click);

			MenuItem menuMenu = new MenuItem();
			menuMenu.Text = "Menu";

			addMenu = new MenuItem();
			addMenu.Text = "Add page";
			addMenu.Click += new EventHandler(addMenu_Click);

			settingsMenu = new MenuItem();
			settingsMenu.Text = "Settings";
			settingsMenu.Click += new EventHandler(settingsMenu_Click);

			MenuItem aboutMenu = new MenuItem();
			aboutMenu.Text = "About";
			aboutMenu.Click += new EventHandler(aboutMenu_Click);

			MenuItem exitMenu = new MenuItem();
			exitMenu.Text = "Exit";
			exitMenu.Click += new EventHandler(exitMenu_Click);

			menuMenu.MenuItems.Add(addMenu);
			menuMenu.MenuItems.Add(settingsMenu);
			menuMenu.MenuItems.Add(aboutMenu);
			menuMenu.MenuItems.Add(exitMenu);

			mm.MenuItems.Add(syncMenu);
			mm.MenuItems.Add(menuMenu);
			return mm;
		}

		/// <summary>
		/// May be called from a worker thread. A null syncMenuName leaves the Sync item's text.
		/// </summary>
		public void updateFormInterface(String statusText, String syncMenuName)
		{
			if (InvokeRequired){
				// BeginInvoke returns at once, so the worker thread never waits on the UI thread.
				// The same method then runs again on the UI thread, where InvokeRequired is false
				// and the controls are set.
				BeginInvoke(new InterfaceHandler(updateFormInterface), new object[] { statusText, syncMenuName });
				return;
			}
			statusLabel.Text = statusText;
			if (syncMenuName != null){
				syncMenu.Text = syncMenuName;
			}
		}

		/// <summary>
		/// idxes is the {unread, read} pair that LolaLaterListModel.changePage returns.
		/// </summary>
		public void updateTabsContent(int[] idxes)
		{
			unreadTab.updateContent(idxes[0]);
			readTab.updateContent(idxes[1]);
		}

		protected override void syncChangeControls(bool enabled)
		{
			unreadTab.changeLocalOpsMenu(enabled);
			readTab.changeLocalOpsMenu(enabled);
			addMenu.Enabled = enabled;
			settingsMenu.Enabled = enabled;
			// A finished sync changes the lists, so both tabs are shown anew.
			if (enabled){
				updateTabsContent(new int[] { 0, 0 });
			}
		}

		protected override void downloadChangeControls(RilPage page, bool enabled)
		{
			// Both tabs are asked, since the page may sit in either list.
			unreadTab.updateItem(page);
			readTab.updateItem(page);
			// enabled is false while a download runs, so no sync can start under it.
			syncMenu.Enabled = enabled;
		}

		public void syncMenu_Click(object sender, EventArgs e)
		{
			// One item both starts and stops a sync. Its text is switched through
			// updateFormInterface.
			if (Threading.syncInProgress()){
				Threading.stopSync();
			}else{
				Threading.startSync();
			}
		}

		private void addMenu_Click(object sender, EventArgs e)
		{
			// ShowDialog does not return until the dialog closes, so the sort and redraw see any
			// page it added.
			new AddPageForm().ShowDialog();
			LolaLaterList.model.sortUnRead();
			unreadTab.updateContent(0);
		}

		private void settingsMenu_Click(object sender, EventArgs e)
		{
			// The context menus are rebuilt after the settings form closes, because the browser
			// paths may have changed.
			LolaLaterList.openSettingsForm();
			unreadTab.updateContextMenu();
			readTab.updateContextMenu();
		}

		private void aboutMenu_Click(object sender, EventArgs e)
		{
			AboutForm.instance().ShowDialog();
		}

		private void exitMenu_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void MainListForm_Closed(object sender, EventArgs e)
		{
			// This runs on every close, by Exit or otherwise, so the list is always written on the
			// way out.
			LolaLaterList.saveLocalData();
		}
	}
}
