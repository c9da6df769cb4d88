/*
 * Drives the whole program end to end. Each test starts from reset settings with no list, config
 * or error file and an empty save directory. It writes a list with writeList, calls start, then
 * works the forms through their menus and the tab rows. It checks row texts, tab captions, the
 * status line and files on disk. Dialogs opened with ShowDialog cannot be clicked like the other
 * menus, because ShowDialog does not return while the dialog is up. Their opening click therefore
 * goes through uiLater, and the form is fetched with open. Dispose exits a main form that is still
 * live, so no window outlasts its test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LolaLaterList.Controls;
using LolaLaterList.Forms;
using LolaLaterList.Sys;
using Xunit;
using static LolaLaterList.Tests.Harness;
using App = LolaLaterList.LolaLaterList;

namespace LolaLaterList.Tests
{
	/// <summary>One test a job, each through Main and the program's own menus.</summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// This directory sits under the program directory and is emptied and made again for every
		/// test. Downloads and helper scripts written there start from nothing.
		/// </summary>
		static readonly String SaveDir = Path.Combine(AppDir, "saved");

		public JobTests()
		{
			// resetSettings runs before SaveDir is set, so the save directory is the one setting
			// every test begins with. The deleted files would otherwise carry a list, settings or
			// errors over from the test before.
			resetSettings();
			File.Delete(ListFile);
			File.Delete(ConfigFile);
			File.Delete(ErrFile);
			// The delete is recursive, because earlier downloads and scripts remain inside the
			// directory.
			if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
			Directory.CreateDirectory(SaveDir);
			MobileConfiguration.SaveDir = SaveDir;
		}

		public void Dispose()
		{
			// The guards skip exit for a form that never got a handle, or one already disposed
			// because the test called exit itself.
			if (App.mainListForm != null && App.mainListForm.IsHandleCreated && !App.mainListForm.IsDisposed) exit();
			App.mainListForm = null;
		}

		/// <summary>
		/// Writes two unread pages at times 300 and 200 and one read page at 100. The second page
		/// is Local with an LLL id.
		/// </summary>
		void threePages()
		{
			writeList(page("1", "http://a.example/x", "Alpha", 300),
				page("LLL200", "http://b.example/y", "Beta news", 200, false, PageSource.Local),
				page("3", "http://c.example/z", "Gamma", 100, true));
		}

		[Fact]
		public void startShowsListInBothTabs()
		{
			start();
			Assert.Equal("Unread (0)", ui(() => tab(0).Text));
			Assert.Equal("Read (0)", ui(() => tab(1).Text));
			exit();

			threePages();
			start();
			// Rows read "n) host: title", with n counting from 1 in each tab. The Local page gets
			// a leading +, and the unread rows come in falling time order.
			Assert.Equal(new[] { "1) a.example: Alpha", "+2) b.example: Beta news" }, rowTexts(tab(0)));
			Assert.Equal("Unread (2)", ui(() => tab(0).Text));
			Assert.Equal(new[] { "1) c.example: Gamma" }, rowTexts(tab(1)));
		}

		[Fact]
		public void searchFiltersTab()
		{
			threePages();
			start();
			RilTabPage t = tab(0);
			TextBox box = ui(() => t.Controls.OfType<TextBox>().First());
			// The search ignores case: "NEWS" finds "Beta news". The row keeps its + but is
			// numbered again from 1.
			ui(() => { box.Text = "NEWS"; t.Controls.OfType<Button>().First().PerformClick(); });
			Assert.Equal(new[] { "+1) b.example: Beta news" }, rowTexts(t));
			// While the tab is filtered, its caption shows matches/total.
			Assert.Equal("Unread (1/2)", ui(() => t.Text));
			// Return in the box searches just as the button does. "a.example" occurs in no title,
			// so urls are searched too.
			ui(() => { box.Text = "a.example"; raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return)); });
			Assert.Equal(new[] { "1) a.example: Alpha" }, rowTexts(t));
			// Escape empties the box and brings back the full list and the plain caption.
			ui(() => raise(box, "OnKeyDown", new KeyEventArgs(Keys.Escape)));
			Assert.Equal("", ui(() => box.Text));
			Assert.Equal("Unread (2)", ui(() => t.Text));
		}

		[Fact]
		public void markAsReadAndUnreadIsKeptAfterRestart()
		{
			threePages();
			start();
			// SelectedIndex is set before the context menu click, because the menu item acts on
			// the selected row.
			ui(() => { rows(tab(0)).SelectedIndex = 0; click(rows(tab(0)).ContextMenu, "Mark as read"); });
			Assert.Equal(new[] { "+1) b.example: Beta news" }, rowTexts(tab(0)));
			// Alpha was updated at 300 yet lands after Gamma at 100, so a page marked read is not
			// placed by its old time.
			Assert.Equal(new[] { "1) c.example: Gamma", "2) a.example: Alpha" }, rowTexts(tab(1)));

			ui(() => rows(tab(1)).SelectedIndex = 0);
			uiLater(() => click(rows(tab(1)).ContextMenu, "Details"));
			DetailsForm details = open<DetailsForm>();
			ui(() => { click(details.Menu, "Mark as unread"); click(details.Menu, "Close"); });
			// Marking Gamma unread from Details moves it back, and the Unread tab holds two rows
			// again.
			Assert.Equal(2, rowTexts(tab(0)).Length);
			exit();

			// The restart must still show both moves, which saveLocalData wrote when the main form
			// closed.
			start();
			Assert.Equal(new[] { "1) a.example: Alpha" }, rowTexts(tab(1)));
			// Gamma, unread again, sorts below Beta by its time of 100 against 200.
			Assert.Equal(new[] { "+1) b.example: Beta news", "2) c.example: Gamma" }, rowTexts(tab(0)));
		}

		[Fact]
		public void detailsShowPageAndSavedFile()
		{
			RilPage p = page("7", "http://d.example/page", "Delta", 1700000000);
			// Tags are set on the page before writeList, so they go into the list file.
			p.Tags = "news,tech";
			writeList(p);
			start();
			ui(() => rows(tab(0)).SelectedIndex = 0);
			uiLater(() => click(rows(tab(0)).ContextMenu, "Details"));
			DetailsForm details = open<DetailsForm>();
			String[] texts = ui(() => details.Controls.OfType<CTextBox>().Select(b => b.Text).ToArray());
			// The expected text is built through TimeStamp as well, so the check holds in any time
			// zone.
			DateTime shown = TimeStamp.TimeStamp2DateTime(1700000000);
			// The boxes are url, title, tags, saved file (empty, since nothing is downloaded) and
			// the updated time as long date, long time.
			Assert.Equal(new[] { "http://d.example/page", "Delta", "news,tech", "", shown.ToLongDateString() + ", " + shown.ToLongTimeString() }, texts);
			// The saved-file box stays hidden while the page has no download.
			Assert.False(ui(() => details.Controls.OfType<CTextBox>().ElementAt(3).Visible));
			ui(() => click(details.Menu, "Close"));
		}

		[Fact]
		public void openWithBrowserStartsItsExecutable()
		{
			String browser = Path.Combine(SaveDir, "browser.sh");
			String args = Path.Combine(SaveDir, "args.txt");
			// The browser is a shell script that writes its arguments to args.txt, so the test can
			// see what the program passed.
			File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" > " + args + "\n");
			// The script needs the execute bit before the program can start it.
			System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
			// The first browser points to the script and the second to a file that does not exist.
			MobileConfiguration.Settings[App.OPERA_MOBILE] = browser;
			MobileConfiguration.Settings[App.OPERA_MINI] = Path.Combine(SaveDir, "missing");
			threePages();
			start();
			ui(() => { rows(tab(0)).SelectedIndex = 0; click(rows(tab(0)).ContextMenu, "Open with Opera Mobile"); });
			// The status line is set at once, but the script runs on its own, hence the wait for a
			// non-empty args file.
			Assert.Equal("Page 1) opened with Opera Mobile", status());
			waitFor(() => File.Exists(args) && File.ReadAllText(args) != "");
			// The page url is the one and only argument.
			Assert.Equal("http://a.example/x\n", File.ReadAllText(args));
			ui(() => click(rows(tab(0)).ContextMenu, "Open with Opera Mini"));
			// A missing executable ends in a status message; the test goes on to the next line.
			Assert.Equal("Page 1) could not be open with Opera Mini", status());
		}

		[Fact]
		public void downloadStopAndRemove()
		{
			// servePage gives a base url. The checks below expect "page" to download at once,
			// "slow" to stay in progress long enough to be stopped, and "zip" to fail.
			String server = servePage("<html>offline</html>");
			writeList(page("5", server + "page", "Served", 200), page("6", server + "slow", "Slow", 100), page("8", server + "zip", "Zip", 50));
			start();
			// The saved file is named from the page id plus the extension of its content.
			String saved = Path.Combine(SaveDir, "5.html");
			ui(() => { rows(tab(0)).SelectedIndex = 0; click(rows(tab(0)).ContextMenu, "Download page"); });
			// # after the number marks a downloaded page, and the host shown is the local
			// server's.
			waitFor(() => rowTexts(tab(0))[0] == "1#) 127.0.0.1: Served");
			Assert.Equal("<html>offline</html>", File.ReadAllText(saved));
			// Sync is enabled again once the download ends.
			Assert.True(ui(() => item(App.mainListForm.Menu, "Sync").Enabled));

			uiLater(() => click(rows(tab(0)).ContextMenu, "Details"));
			DetailsForm details = open<DetailsForm>();
			// The saved-file box now holds the full path of the download.
			Assert.Equal(saved, ui(() => details.Controls.OfType<CTextBox>().ElementAt(3).Text));
			// Remove download deletes the file and takes the # off the row.
			ui(() => { click(details.Menu, "Remove download"); click(details.Menu, "Close"); });
			Assert.False(File.Exists(saved));
			Assert.Equal("1) 127.0.0.1: Served", rowTexts(tab(0))[0]);

			ui(() => { rows(tab(0)).SelectedIndex = 1; click(rows(tab(0)).ContextMenu, "Download page"); });
			waitFor(() => File.Exists(Path.Combine(SaveDir, "6.html")));
			// * marks a download in progress, whose file already exists. Sync stays off meanwhile,
			// through downloadChangeControls.
			Assert.Equal("2*) 127.0.0.1: Slow", rowTexts(tab(0))[1]);
			Assert.False(ui(() => item(App.mainListForm.Menu, "Sync").Enabled));
			// Stopping deletes the partial file and puts the page back to NotDownloaded.
			ui(() => click(rows(tab(0)).ContextMenu, "Stop download"));
			waitFor(() => rowTexts(tab(0))[1] == "2) 127.0.0.1: Slow");
			Assert.False(File.Exists(Path.Combine(SaveDir, "6.html")));
			Assert.Equal(DownloadStatus.NotDownloaded, App.model.UnreadPages.Cast<RilPage>().ElementAt(1).DownloadStatus);

			// content that has no file type fails, and the error is logged
			ui(() => { rows(tab(0)).SelectedIndex = 2; click(rows(tab(0)).ContextMenu, "Download page"); });
			waitFor(() => status() == "Download failed: Zip");
			Assert.True(File.Exists(ErrFile));
			Assert.Empty(Directory.GetFiles(SaveDir));
		}

		[Fact]
		public void addPageRefusesBadInputAndAddsLocalPage()
		{
			threePages();
			start();
			// The url is copied outside the form. On activation the form fills the url box from it
			// and the title from its path and query.
			copyElsewhere("http://clip.example/path?q=1");
			uiLater(() => click(App.mainListForm.Menu, "Add page"));
			AddPageForm add = open<AddPageForm>();
			PCTextBox url = ui(() => add.Controls.OfType<PCTextBox>().First());
			PCTextBox title = ui(() => add.Controls.OfType<PCTextBox>().Last());
			// Xvfb has no window manager to activate the dialog
			ui(() => raise(add, "OnActivated", EventArgs.Empty));
			waitFor(() => ui(() => url.Text) == "http://clip.example/path?q=1");
			Assert.Equal("/path?q=1", ui(() => title.Text));

			// Each case gives url, title and the expected message. The cases are text that is no
			// url, a title of spaces only, and Beta's url, which is already listed.
			String[][] refused = { new[] { "not a url", "T", "Incorrect URL" }, new[] { "http://new.example/", " ", "Title missing" },
				new[] { "http://b.example/y", "Again", "Page already on list" } };
			foreach (String[] r in refused){
				ui(() => { url.Text = r[0]; title.Text = r[1]; });
				// A refusal shows a modal message, so Add goes through uiLater and the message
				// text is read afterwards.
				uiLater(() => click(add.Menu, "Add"));
				Assert.Equal(r[2], message());
			}
			// The spaces around the url do not stop the add; the row shows the host new.example.
			ui(() => { url.Text = " http://new.example/ "; title.Text = "New"; click(add.Menu, "Add"); });
			waitFor(() => rowTexts(tab(0)).Length == 3);
			// The new Local page comes first, because addMenu_Click sorts the unread list once the
			// dialog has closed.
			Assert.Equal("+1) new.example: New", rowTexts(tab(0))[0]);
		}

		[Fact]
		public void copyAndPasteFromTextBoxMenu()
		{
			start();
			uiLater(() => click(App.mainListForm.Menu, "Add page"));
			AddPageForm add = open<AddPageForm>();
			PCTextBox url = ui(() => add.Controls.OfType<PCTextBox>().First());
			PCTextBox title = ui(() => add.Controls.OfType<PCTextBox>().Last());
			// Select(6, 5) picks "world" out of "hello world".
			ui(() => { title.Text = "hello world"; title.Select(6, 5); click(title.ContextMenu, "Copy"); });
			Assert.Equal("world", ui(() => ClipBoard.getText()));
			ui(() => { url.Text = "abcdef"; url.Select(2, 2); click(url.ContextMenu, "Paste"); });
			// Paste replaces the selected "cd" of "abcdef", giving "ab" + "world" + "ef".
			Assert.Equal("abworldef", ui(() => url.Text));
			ui(() => click(add.Menu, "Cancel"));
		}

		[Fact]
		public void settingsAreSavedAndReadOnNextStart()
		{
			threePages();
			start();
			uiLater(() => click(App.mainListForm.Menu, "Settings"));
			SettingsForm settings = open<SettingsForm>();
			ui(() => {
				// The boxes follow SettingsForm's order: user, password, save directory, then one
				// box per browser. boxes[3] is therefore the first browser's path.
				PTextBox[] boxes = settings.Controls.OfType<PTextBox>().ToArray();
				boxes[0].Text = "bob";
				boxes[1].Text = "pw";
				boxes[3].Text = "/usr/bin/true";
				// The first check box is "Sync after addition".
				settings.Controls.OfType<CheckBox>().First().Checked = true;
				click(settings.Menu, "Save");
			});
			waitFor(() => pendingDone());
			ui(() => rows(tab(0)).SelectedIndex = 0);
			// The menus were rebuilt by settingsMenu_Click. The browser given a path gets an item;
			// the other gets none.
			Assert.NotNull(ui(() => item(rows(tab(0)).ContextMenu, "Open with Opera Mobile")));
			Assert.Null(ui(() => item(rows(tab(0)).ContextMenu, "Open with Opera Mini")));
			exit();

			// The settings are cleared in memory and read back from the config file, so every
			// value below must have been saved.
			resetSettings();
			reloadSettings();
			Assert.Equal("bob", MobileConfiguration.User);
			Assert.Equal("pw", MobileConfiguration.Password);
			Assert.Equal("/usr/bin/true", MobileConfiguration.Settings[App.OPERA_MOBILE]);
			Assert.True(MobileConfiguration.AdditionAutosync);
			// The save directory was not touched in the form, but it was saved along with the
			// rest.
			Assert.Equal(SaveDir, MobileConfiguration.SaveDir);

			// another account's user name drops the list and the since of its last sync
			MobileConfiguration.Since = "1700000000";
			start();
			uiLater(() => click(App.mainListForm.Menu, "Settings"));
			settings = open<SettingsForm>();
			// The first box is the user name. "bob" to "carol" is a change between two non-empty
			// names, so saveMenu_Click resets the list.
			ui(() => { settings.Controls.OfType<PTextBox>().First().Text = "carol"; click(settings.Menu, "Save"); });
			waitFor(() => pendingDone());
			Assert.Empty(rowTexts(tab(0)));
			Assert.Empty(rowTexts(tab(1)));
			Assert.Null(MobileConfiguration.Since);

			// a comment in appSettings leaves the settings after it read
			File.WriteAllText(ConfigFile, "<configuration><appSettings><!-- account --><add key=\"user\" value=\"dave\" /></appSettings></configuration>");
			resetSettings();
			reloadSettings();
			Assert.Equal("dave", MobileConfiguration.User);
		}

		[Fact]
		public void aboutOpensEachTime()
		{
			start();
			// The form comes from AboutForm.instance(), so the test also checks that it opens
			// again after a Close.
			for (int i = 0; i < 2; i++){
				uiLater(() => click(App.mainListForm.Menu, "About"));
				AboutForm about = open<AboutForm>();
				// One of the form's labels must carry this name and version.
				Assert.Contains("LolaLaterList-0.2.1", ui(() => about.Controls.OfType<Label>().Select(l => l.Text).ToArray()));
				ui(() => about.Close());
				waitFor(() => pendingDone());
			}
		}

		[Fact]
		public void syncExchangesListWithStandIn()
		{
			String data = Path.Combine(SaveDir, "ril.json");
			// The server data holds user demo with One and Two unread and Three read, updated at
			// 100, 200 and 300.
			File.WriteAllText(data, "{'users':{'demo':{'password':'secret','items':[" +
				"{'item_id':'1','url':'http://ril.example/one','title':'One','time_updated':'100','tags':'','state':'0'}," +
				"{'item_id':'2','url':'http://ril.example/two','title':'Two','time_updated':'200','tags':'t','state':'0'}," +
				"{'item_id':'3','url':'http://ril.example/three','title':'Three','time_updated':'300','tags':'','state':'1'}]}}}");
			int port = freePort();
			// The server loops forever, so it runs on a background thread, which does not keep the
			// test process alive.
			new System.Threading.Thread(() => RilStandIn.RilServer.Main(new[] { port.ToString(), data })) { IsBackground = true }.Start();
			// The program is pointed at the port only once it accepts a connection.
			waitFor(() => {
				try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); return true; }
				catch (System.Net.Sockets.SocketException) { return false; }
			});
			MobileConfiguration.Settings["ril_server"] = "http://127.0.0.1:" + port;
			MobileConfiguration.User = "demo";
			MobileConfiguration.Password = "secret";
			// Locally there are: New, a Local unread page already downloaded; Done, a Local read
			// page; One, read here but unread on the server; and Three, unread here but read on
			// the server.
			RilPage local = page("LLL400", "http://local.example/new", "New", 400, false, PageSource.Local);
			local.DownloadStatus = DownloadStatus.Downloaded;
			local.SavedFileName = "LLL400.html";
			File.WriteAllText(Path.Combine(SaveDir, "LLL400.html"), "kept");
			writeList(local, page("LLL50", "http://local.example/done", "Done", 50, true, PageSource.Local),
				page("1", "http://ril.example/one", "One", 100, true), page("3", "http://ril.example/three", "Three", 300));
			start();

			// Clicks Sync, waits until no sync runs and Add page is enabled again, then returns
			// the unread rows.
			String[] sync() {
				ui(() => click(App.mainListForm.Menu, "Sync"));
				// The tabs are shown anew in the same call that enables Add page again.
				waitFor(() => !Threading.syncInProgress() && ui(() => item(App.mainListForm.Menu, "Add page").Enabled));
				return rowTexts(tab(0));
			}
			// After the sync, New keeps its # and Two arrives from the server. Three leaves the
			// unread list, and only One is left in the Read tab.
			String[] expected = { "1#) local.example: New", "2) ril.example: Two" };
			Assert.Equal(expected, sync());
			Assert.Equal("Sync finished", status());
			Assert.Equal("Sync", ui(() => item(App.mainListForm.Menu, "Sync").Text));
			Assert.Equal(new[] { "1) ril.example: One" }, rowTexts(tab(1)));
			// The download of the Local page survives the sync.
			Assert.True(File.Exists(Path.Combine(SaveDir, "LLL400.html")));
			// Spaces and newlines are stripped, because the server writes its data file indented.
			String state = File.ReadAllText(data).Replace(" ", "").Replace("\n", "");
			Assert.Contains("\"url\":\"http://ril.example/one\",\"title\":\"One\"", state);
			// The read marks were sent, and both Local pages now exist on the server with their
			// own state.
			Assert.Matches("ril.example/one[^}]*\"state\":\"1\"", state);
			Assert.Matches("local.example/new[^}]*\"state\":\"0\"", state);
			Assert.Matches("local.example/done[^}]*\"state\":\"1\"", state);
			// The since from the server's answer is written to the config file.
			Assert.Contains("<add key=\"since\" value=\"", File.ReadAllText(ConfigFile));

			// A second sync changes nothing and leaves New, Two and One: three pages in all.
			Assert.Equal(expected, sync());
			Assert.Equal(3, App.model.AllPages.Count);

			// With a wrong password the server answers 401. The list stays as it was, and the
			// server's message reaches the error file.
			MobileConfiguration.Password = "wrong";
			Assert.Equal(expected, sync());
			Assert.Equal("Sync failed", status());
			Assert.Contains("Wrong user name or password", File.ReadAllText(ErrFile));
		}

		[Fact]
		public void syncCanBeStopped()
		{
			// The server answers only "{", and the test expects the sync to be still running right
			// after the click.
			MobileConfiguration.Settings["ril_server"] = servePage("{");
			MobileConfiguration.User = "demo";
			MobileConfiguration.Password = "secret";
			start();
			ui(() => click(App.mainListForm.Menu, "Sync"));
			Assert.True(Threading.syncInProgress());
			Assert.Equal("Sync in progress", status());
			Assert.False(ui(() => item(App.mainListForm.Menu, "Add page").Enabled));
			// While a sync runs, the Sync item's text is "Stop sync".
			ui(() => click(App.mainListForm.Menu, "Stop sync"));
			// The status line comes before the call that enables Add page again.
			waitFor(() => status() == "Sync stopped" && ui(() => item(App.mainListForm.Menu, "Add page").Enabled));
			Assert.False(Threading.syncInProgress());
			// A stopped sync is not an error, so nothing is logged.
			Assert.False(File.Exists(ErrFile));
		}
	}
}
