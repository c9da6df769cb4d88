/*
 * Loads application settings as key/value pairs from LolaLaterList.config in the application
 * directory into the shared Settings collection when the class is first used, and writes them back
 * with saveConfig. The typed properties read and write Settings entries by key, and the boolean
 * ones store "True" or "False" text. Any load failure is swallowed, and three boolean options then
 * get defaults, so their getters find a value.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Specialized;

namespace LolaLaterList
{
	public static class MobileConfiguration
	{
		const String ADDITION_AUTOSYNC = "addition_autosync";
		const String ADDITION_MONITORCLIPBOARD = "addition_monitorclipboard";
		const String SYNC_ON_REMOTE_PAGE_OPEN = "sync_on_remote_page_open";

		public static NameValueCollection Settings = new NameValueCollection ();
		
		private static String CONFIG_FILE;

		static MobileConfiguration ()
		{
            CONFIG_FILE = Path.Combine(FileProcessor.getAppDirectory(),
                "LolaLaterList.config");
			
			// A missing or malformed file, or an add element without a key or value attribute,
			// raises an exception that ends loading; settings read before that point are kept.
			try {
				XmlDocument configDoc = new XmlDocument ();
				configDoc.Load (CONFIG_FILE);
				
				XmlNodeList appSettingsNodes = configDoc.GetElementsByTagName ("appSettings");
				foreach (XmlNode appSettingsNode in appSettingsNodes) {
					foreach (XmlNode node in appSettingsNode.ChildNodes) { // child nodes should be add nodes
						// a comment or other node holds no setting
						if (node.Name != "add")
							continue;
						Settings.Add (node.Attributes ["key"].Value, node.Attributes ["value"].Value);
					}
				}
			} catch (Exception) {}
			finally {
				// in case for some reason some options are not configured
				setDefaultBoolean (ADDITION_AUTOSYNC, false);
				setDefaultBoolean (ADDITION_MONITORCLIPBOARD, true);
				setDefaultBoolean (SYNC_ON_REMOTE_PAGE_OPEN, false);
			}
		}
		
		public static void saveConfig ()
		{
			String configPath = new Uri (CONFIG_FILE).LocalPath;
			// The temporary file sits beside the config: LolaLaterList.config gives
			// LolaLaterList.config.tmp.
			String tempConfigPath = Path.ChangeExtension (configPath, "config.tmp");
			
			using (XmlTextWriter textWriter = new XmlTextWriter (tempConfigPath, System.Text.Encoding.UTF8)) {
				textWriter.Formatting = Formatting.Indented;
				textWriter.WriteStartDocument ();
				
				textWriter.WriteStartElement ("configuration");
				
				textWriter.WriteStartElement ("appSettings");
				foreach (String key in Settings.Keys) {
					textWriter.WriteStartElement ("add");
					textWriter.WriteAttributeString ("key", key);
					textWriter.WriteAttributeString ("value", Settings [key]);
					textWriter.WriteEndElement ();
				}
				textWriter.WriteEndElement ();
				
				textWriter.WriteEndElement ();
			}
			
			// File.Move throws if the destination exists, so the old file is deleted first; the
			// settings are already fully written to the temporary file by then.
			File.Delete (configPath);
			
			File.Move (tempConfigPath, configPath);
		}
		
		// specialized setters/getters
		
		public static String User {
			get { return Settings ["user"]; }
			set { Settings ["user"] = value; }
		}
		
		public static String Password {
			get { return Settings ["pass"]; }
			set { Settings ["pass"] = value; }
		}
		
		// date of the last download
		public static String Since {
			get { return Settings ["since"]; }
			set { Settings ["since"] = value; }
		}
		
		public static String SaveDir {
			get { return Settings ["save_dir"]; }
			set { Settings ["save_dir"] = value; }
		}
		
		// address that takes the place of the RIL service's scheme and host
		public static String RilServer {
			get { return Settings ["ril_server"]; }
		}
		
		// Application Settings
		
		public static bool AdditionAutosync {
			get { return getBoolean (ADDITION_AUTOSYNC); }
			set { setBoolean (ADDITION_AUTOSYNC, value); }
		}
		
		public static bool MonitorClipboard {
			get { return getBoolean (ADDITION_MONITORCLIPBOARD); }
			set { setBoolean (ADDITION_MONITORCLIPBOARD, value); }
		}
		
		public static bool SyncOnRemotePageOpen {
			get { return getBoolean (SYNC_ON_REMOTE_PAGE_OPEN); }
			set { setBoolean (SYNC_ON_REMOTE_PAGE_OPEN, value); }
		}
		
		private static void setBoolean (String key, bool value)
		{
			Settings [key] = value ? Boolean.TrueString : Boolean.FalseString;
		}
		
		private static bool getBoolean (String key)
		{
			// bool.Parse throws on null or on text other than true or false in any letter case;
			// the static constructor's defaults keep the three option keys non-null.
			return bool.Parse (Settings [key]);
		}
		
		private static void setDefaultBoolean (String key, bool value)
		{
			// Sets the value only when the key is absent, so values read from the file take
			// precedence.
			if (Settings [key] == null)
				setBoolean (key, value);
		}
	}
}
