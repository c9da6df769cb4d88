/*
 * Shows the current MobileConfiguration values in labelled boxes and check boxes, laid out row by
 * row. On Save it writes them all back, saves the configuration and closes. A change to a
 * different, non-empty user name also empties the model, clears Since and redraws the main tabs.
 * The layout is computed again on every resize. Save is switched on and off by the two overrides
 * and starts in the state the caller passes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LolaLaterList.Controls;

namespace LolaLaterList.Forms
{
	/// <summary>
	/// Edits the account, the save directory, each browser's executable path and the options.
	/// Save is enabled only while no sync or download runs.
	/// </summary>
	public class SettingsForm : LLLForm
	{
		private Label userLabel;
		private Label passLabel;
		private Label saveDirLabel;
		private PTextBox userBox;
		private PTextBox passBox;
		private PTextBox saveDirBox;
		/// <summary>
		/// There is one label and one box per entry of LolaLaterList.BROWSERS, in that order.
		/// saveMenu_Click writes the settings back by the same index.
		/// </summary>
		private Label[] browserLabels;
		private PTextBox[] browserBoxes;
		private CheckBox autosync;
		private CheckBox monitorClipboard;
		private CheckBox syncOnRemotePageOpen;
		private MenuItem saveMenu;

		public SettingsForm(bool opsEnabled) : base()
		{
			AutoScroll = true;
			InitializeComponent();
			Resize += new System.EventHandler(SettingsForm_Resize);
			// Called once by hand so the controls are placed before any real resize comes.
			SettingsForm_Resize(this, null);
			// Sets Save from the state given at opening; later sync or download changes switch it
			// through the overrides.
			syncChangeControls(opsEnabled);
		}

		protected override void syncChangeControls(bool enabled)
		{
			saveMenu.Enabled = enabled;
		}

		protected override void downloadChangeControls(RilPage page, bool enabled)
		{
			saveMenu.Enabled = enabled;
		}

		private void InitializeComponent()
		{
			ControlsHelper.createAddLabel(this, ref userLabel, "User");
			ControlsHelper.createAddPTextBox(this, ref userBox, MobileConfiguration.User);
			ControlsHelper.createAddLabel(this, ref passLabel, "Password");
			ControlsHelper.createAddPTextBox(this, ref passBox, MobileConfiguration.Password);
			passBox.PasswordChar = '*';
			ControlsHelper.createAddLabel(this, ref saveDirLabel, "Save directory");
			ControlsHelper.createAddPTextBox(this, ref saveDirBox, MobileConfiguration.SaveDir);

			browserLabels = new Label[LolaLaterList.BROWSERS.Length];
			browserBoxes = new PTextBox[LolaLaterList.BROWSERS.Length];
			for (int i = 0; i < LolaLaterList.BROWSERS.Length; i++){
				ControlsHelper.createAddLabel(this, ref browserLabels[i], LolaLaterList.BROWSERS[i]);
				ControlsHelper.createAddPTextBox(this, ref browserBoxes[i], MobileConfiguration.Settings[LolaLaterList.BROWSERS[i]]);
			}

			ControlsHelper.createAddCheckbox(this, ref autosync, "Sync after addition", MobileConfiguration.AdditionAutosync);
			ControlsHelper.createAddCheckbox(this, ref monitorClipboard, "Monitor clipboard", MobileConfiguration.MonitorClipboard);
			ControlsHelper.createAddCheckbox(this, ref syncOnRemotePageOpen, "Sync on RIL page open", MobileConfiguration.SyncOnRemotePageOpen);

			Menu = new MainMenu();
			saveMenu = new MenuItem();
			saveMenu.Text = "Save";
			saveMenu.Click += new System.EventHandler(saveMenu_Click);

			MenuItem cancelMenu = new MenuItem();
			cancelMenu.Text = "Cancel";
			cancelMenu.Click += new System.EventHandler(cancelMenu_Click);

			Menu.MenuItems.Add(saveMenu);
			Menu.MenuItems.Add(cancelMenu);
		}

		private void SettingsForm_Resize(Object sender, EventArgs e)
		{
			// Browser rows put the name in the first column and its path in the second; the other
			// rows span both.
			LabelTextBoxControler controler = new LabelTextBoxControler(this.Size, 0.4, 0.45, userBox.Size.Height);
			// wide runs from the left edge of column one to the right edge of column two. For
			// example, point1.X 10, point2.X 100 and size2.Width 80 give a width of 170.
			Size wide = new Size(controler.point2.X + controler.size2.Width - controler.point1.X, controler.itemHeight);

			ControlsHelper.assignLParams(ref userLabel, controler.point1, wide);
			// Each call moves both points down one row, so for the wide entries the label and its
			// box take rows of their own.
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(userBox, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignLParams(ref passLabel, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(passBox, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignLParams(ref saveDirLabel, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignTParams(saveDirBox, controler.point1, wide);

			for (int i = 0; i < browserBoxes.Length; i++){
				// A browser row starts with one step down, and then its name and path share that
				// row in two columns.
				ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
				ControlsHelper.assignLParams(ref browserLabels[i], controler.point1, controler.size1);
				ControlsHelper.assignTParams(browserBoxes[i], controler.point2, controler.size2);
			}

			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignCParams(ref autosync, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignCParams(ref monitorClipboard, controler.point1, wide);
			ControlsHelper.recalculatePointsY(ref controler.point1, ref controler.point2, controler.diffY, controler.itemHeight, 1);
			ControlsHelper.assignCParams(ref syncOnRemotePageOpen, controler.point1, wide);
		}

		private void saveMenu_Click(object sender, EventArgs e)
		{
			// Kept so it can be compared with the new name after the fields have been overwritten.
			String oldUser = MobileConfiguration.User;
			MobileConfiguration.User = userBox.Text;
			MobileConfiguration.Password = passBox.Text;
			MobileConfiguration.SaveDir = saveDirBox.Text;
			for (int i = 0; i < browserBoxes.Length; i++){
				// Keyed by browser name, at the same index the box was created with.
				MobileConfiguration.Settings[LolaLaterList.BROWSERS[i]] = browserBoxes[i].Text;
			}
			MobileConfiguration.AdditionAutosync = autosync.Checked;
			MobileConfiguration.MonitorClipboard = monitorClipboard.Checked;
			MobileConfiguration.SyncOnRemotePageOpen = syncOnRemotePageOpen.Checked;

			// The list belonged to the other account, so it goes, and the next sync gets all.
			if (!String.IsNullOrEmpty(oldUser) && !oldUser.Equals(userBox.Text)){
				LolaLaterList.model.clearModel();
				MobileConfiguration.Since = null;
				// Both tabs are drawn from the top, because their lists are now empty.
				LolaLaterList.mainListForm.updateTabsContent(new int[] { 0, 0 });
			}
			// Saved after the reset, so the cleared Since is written too.
			MobileConfiguration.saveConfig();
			Close();
		}

		private void cancelMenu_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
