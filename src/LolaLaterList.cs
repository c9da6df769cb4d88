/*
 * Starts the program and holds the state that forms and worker threads reach through static
 * members: the page model, the open forms and the browser tables. Main loads the model from file
 * before it builds the main list form from it. The details and settings forms are stored only
 * while their modal dialog is open and are reset to null afterwards, so the status relays
 * updateUI4download and updateUI4sync skip forms that are closed. saveLocalData writes both the
 * page model and the configuration.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using LolaLaterList.Forms;
using LolaLaterList.Downloading;

namespace LolaLaterList
{
    public class LolaLaterList
    {
        public const String LOLA_LATER_LIST = "LolaLaterList";

        /// <summary>
        /// Created once when the type loads and shared by every form; Main fills it from file
        /// before any form reads it.
        /// </summary>
        public static LolaLaterListModel model = new LolaLaterListModel();
        public const String OPERA_MOBILE = "Opera Mobile";
        public const String OPERA_MINI = "Opera Mini";
        public const String UC_BROWSER = "UC Browser";
        public const String IE_MOBILE = "IE Mobile";
        public const String UZARD_WEB = "uZard Web";
        public const String NETFRONT = "Netfront";
        public const String IRIS_BROWSER = "Iris Browser";
        public const String DOROTHY_BROWSER = "Dorothy Browser";

        public static MainListForm mainListForm;
        public static DetailsForm detailsForm;
        public static SettingsForm settingsForm;

        /// <summary>
        /// Fixed order of browser names; the same strings key BROWSER_CONFIGS and the executable
        /// paths that openPageInBrowser reads from MobileConfiguration.Settings.
        /// </summary>
        public static String[] BROWSERS = new string[] { 
            OPERA_MOBILE, OPERA_MINI, UC_BROWSER, IE_MOBILE, UZARD_WEB, NETFRONT, IRIS_BROWSER, DOROTHY_BROWSER };

        public static Hashtable BROWSER_CONFIGS = new Hashtable() { 
            {OPERA_MOBILE,  new BrowserConfig (true)},
            {OPERA_MINI,  new BrowserConfig (false)},
            {UC_BROWSER,  new BrowserConfig (false)},
            {IE_MOBILE,  new BrowserConfig (true)},
            {UZARD_WEB,  new BrowserConfig (false)},
            {NETFRONT,  new BrowserConfig (true)},
            {IRIS_BROWSER,  new BrowserConfig (false)},
            {DOROTHY_BROWSER,  new BrowserConfig (false)}
            };

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread; Application.Run blocks
        /// until the main form closes.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            LLLFile.loadModel(model);
            mainListForm = new MainListForm(model);
            Application.Run(mainListForm);
        }

        public static void saveLocalData()
        {
            model.saveModel();
            MobileConfiguration.saveConfig();
        }

        public static void updateUI4download(String statusText, bool syncMenuEnabled, RilPage page)
        {
            mainListForm.updateFormInterface(statusText, null);

            // Each form may be null when it is not open, and updateFormDownloadOps skips those.
            updateFormDownloadOps(mainListForm, page, syncMenuEnabled);
            updateFormDownloadOps(detailsForm, page, syncMenuEnabled);
            updateFormDownloadOps(settingsForm, page, syncMenuEnabled);
        }

        private static void updateFormDownloadOps(LLLForm form, RilPage page, bool syncMenuEnabled)
        {
            if (form != null)
            {
                form.downloadThreadChangeControls(page, syncMenuEnabled);
            }
        }

        public static void updateUI4sync(String statusText, String syncMenuName, bool localOpsEnabled)
        {
            mainListForm.updateFormInterface(statusText, syncMenuName);

            updateFormOpsEnabled(mainListForm, localOpsEnabled);
            updateFormOpsEnabled(settingsForm, localOpsEnabled);

            if (detailsForm != null)
            {
                // A sync can remove the page shown in the details form from the model, so that
                // form's controls are enabled only when local operations are enabled and the page
                // is still a value of AllPages.
                detailsForm.syncThreadChangeControls(localOpsEnabled && LolaLaterList.model.AllPages.ContainsValue(detailsForm.getContainedPage()));
            }
        }

        private static void updateFormOpsEnabled(LLLForm form, bool enabled)
        {
            if (form != null)
            {
                form.syncThreadChangeControls(enabled);
            }
        }

        public static void openPageInBrowser(RilPage page, String browserName)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();

            // The setting keyed by the browser's name holds its executable path; with no such
            // setting FileName is null and Process.Start throws, which browserMenu_Click in
            // RilTabPage catches and reports as status text.
            String executablePath = MobileConfiguration.Settings[browserName];
            startInfo.FileName = executablePath;

            // A downloaded page opens from its saved local file, any other page from its web
            // address.
            if (page.DownloadStatus == DownloadStatus.Downloaded)
            {
                startInfo.Arguments = LocalPageHelper.getPageFilePath(page.SavedFileName);
            }
            else
            {
                startInfo.Arguments = page.PageUrl;
            }
            Process.Start(startInfo);
        }

        public static void openDetailsForm(RilPage page)
        {
            // ShowDialog blocks until the dialog closes, and the field is set only for that time
            // so thread updates reach the form while it is shown; its controls start disabled if a
            // thread is working on this page.
            bool formOpsEnabled = !Threading.threadsInProgress(page);
            detailsForm = new DetailsForm(page, formOpsEnabled);
            detailsForm.ShowDialog();
            detailsForm = null;
        }

        public static void openSettingsForm()
        {
            // Settings can be edited only when no thread of any kind is running.
            settingsForm = new SettingsForm(!Threading.threadsInProgress());
            settingsForm.ShowDialog();
            settingsForm = null;
        }

        public static void removeSavedPage(RilPage page)
        {
            // Deletes the saved copy, then marks the page not downloaded and re-enables download
            // controls on the list and details forms.
            LocalPageHelper.removeSavedPage(page);
            page.DownloadStatus = DownloadStatus.NotDownloaded;

            updateFormDownloadOps(mainListForm, page, true);
            updateFormDownloadOps(detailsForm, page, true);
        }
    }
}
