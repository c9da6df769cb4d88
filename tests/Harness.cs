using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LolaLaterList;
using LolaLaterList.Forms;
using App = LolaLaterList.LolaLaterList;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LolaLaterList.Tests
{
	/// <summary>
	/// Starts the program as the README's start command does (Main on its own UI thread) and
	/// drives it through its menus and controls.
	/// </summary>
	public static class Harness
	{
		public static readonly String AppDir = FileProcessor.getAppDirectory();
		public static readonly String ListFile = Path.Combine(AppDir, "LolaLaterList.txt");
		public static readonly String ConfigFile = Path.Combine(AppDir, "LolaLaterList.config");
		public static readonly String ErrFile = Path.Combine(AppDir, "LolaLaterList.err");
		static Thread uiThread;

		/// <summary>Settings as they are without a config file.</summary>
		public static void resetSettings()
		{
			MobileConfiguration.Settings.Clear();
			MobileConfiguration.AdditionAutosync = false;
			MobileConfiguration.MonitorClipboard = true;
			MobileConfiguration.SyncOnRemotePageOpen = false;
		}

		/// <summary>Writes the list file: one line a page, as LLLFile writes it.</summary>
		public static void writeList(params RilPage[] pages)
		{
			LolaLaterListModel model = new LolaLaterListModel();
			foreach (RilPage page in pages)
				model.addPage(page);
			LLLFile.saveModel(model);
		}

		public static RilPage page(String id, String url, String title, int updated, bool read = false, PageSource source = PageSource.Ril)
		{
			return new RilPage { Id = id, PageUrl = url, Title = title, Updated = updated, Read = read, Source = source };
		}

		public static MainListForm start()
		{
			App.model = new LolaLaterListModel();
			App.mainListForm = null;
			pending.Clear();
			uiThread = new Thread(() => App.Main(new String[0]));
			uiThread.SetApartmentState(ApartmentState.STA);
			uiThread.IsBackground = true;
			uiThread.Start();
			waitFor(() => App.mainListForm != null && App.mainListForm.IsHandleCreated);
			return App.mainListForm;
		}

		/// <summary>Exit from the menu; Main returns.</summary>
		public static void exit()
		{
			// A dialog's own loop must end first, or the main form ignores Close.
			waitFor(() => pendingDone());
			uiLater(() => click(App.mainListForm.Menu, "Exit"));
			Xunit.Assert.True(uiThread.Join(20000), "Main did not return");
		}

		public static T ui<T>(Func<T> f) { return (T)App.mainListForm.Invoke(f); }
		public static void ui(Action a) { App.mainListForm.Invoke(a); }
		/// <summary>For what opens a dialog, which holds the UI thread until it closes.</summary>
		public static void uiLater(Action a) { pending.Add(App.mainListForm.BeginInvoke(a)); }
		static System.Collections.Generic.List<IAsyncResult> pending = new System.Collections.Generic.List<IAsyncResult>();
		public static bool pendingDone() { return pending.All(r => r.IsCompleted); }

		public static void waitFor(Func<bool> condition)
		{
			for (int i = 0; i < 400; i++){
				if (condition()) return;
				Thread.Sleep(50);
			}
			throw new TimeoutException("condition not met");
		}

		/// <summary>
		/// Opens the menu as the user does, so items that are filled on Popup have their text.
		/// </summary>
		public static MenuItem item(Menu menu, String text)
		{
			if (!(menu is MainMenu))
				menu.GetType().GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
			foreach (MenuItem mi in menu.MenuItems){
				if (mi.Text == text) return mi;
				MenuItem found = mi.MenuItems.Count > 0 ? item(mi, text) : null;
				if (found != null) return found;
			}
			return null;
		}

		public static void click(Menu menu, String text)
		{
			item(menu, text).PerformClick();
		}

		public static T open<T>(String typeName = null) where T : Form
		{
			T form = null;
			waitFor(() => (form = ui(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && (typeName == null || f.GetType().Name == typeName)))) != null);
			return form;
		}

		/// <summary>Raises an event as the window system would, e.g. raise(box, "OnKeyDown", args).</summary>
		public static void raise(Control control, String method, EventArgs args)
		{
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		/// <summary>Waits for the message box, answers OK and gives its text.</summary>
		public static String message()
		{
			Form box = open<Form>("MessageBoxForm");
			String text = ui(() => (String)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
			ui(() => box.Close());
			return text;
		}

		/// <summary>
		/// Copies text as another program does, through xclip. Mono may not answer a read of the
		/// clipboard that its own process has just taken.
		/// </summary>
		public static void copyElsewhere(String text)
		{
			System.Diagnostics.Process xclip = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xclip", "-selection clipboard") { UseShellExecute = false, RedirectStandardInput = true });
			xclip.StandardInput.Write(text);
			xclip.StandardInput.Close();
			waitFor(() => {
				System.Diagnostics.Process read = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true });
				return read.StandardOutput.ReadToEnd() == text;
			});
		}

		/// <summary>Reads LolaLaterList.config anew, as a new start does.</summary>
		public static void reloadSettings()
		{
			typeof(MobileConfiguration).TypeInitializer.Invoke(null, null);
		}

		public static int freePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Serves body as text/html on this machine: at once at /page (and /zip, typed
		/// application/zip); on any other path it sends a part, then stalls.
		/// </summary>
		public static String servePage(String body)
		{
			HttpListener listener = new HttpListener();
			String prefix = "http://127.0.0.1:" + freePort() + "/";
			listener.Prefixes.Add(prefix);
			listener.Start();
			new Thread(() => {
				while (true){
					HttpListenerContext c = listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => {
						c.Response.ContentType = c.Request.Url.AbsolutePath == "/zip" ? "application/zip" : "text/html";
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						c.Response.OutputStream.Write(bytes, 0, bytes.Length);
						if (c.Request.Url.AbsolutePath != "/page" && c.Request.Url.AbsolutePath != "/zip"){
							c.Response.OutputStream.Flush();
							Thread.Sleep(60000);
						}
						c.Response.Close();
					});
				}
			}) { IsBackground = true }.Start();
			return prefix;
		}

		public static RilTabPage tab(int idx)
		{
			return (RilTabPage)ui(() => App.mainListForm.Controls.OfType<TabControl>().First().TabPages[idx]);
		}

		public static ListBox rows(RilTabPage tab)
		{
			return tab.Controls.OfType<ListBox>().First();
		}

		public static String[] rowTexts(RilTabPage tab)
		{
			return ui(() => rows(tab).Items.Cast<String>().ToArray());
		}

		public static String status()
		{
			return ui(() => App.mainListForm.Controls.OfType<Label>().First().Text);
		}
	}
}
