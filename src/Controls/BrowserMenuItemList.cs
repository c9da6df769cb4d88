/*
 * Builds one menu item per configured browser and later enables or disables those items for a
 * page. addBrowserItems must run first. updateBrowserItems then finds the items by type, so other
 * items in the same collection are left alone.
 */
using System;
using LolaLaterList.Downloading;
using System.Windows.Forms;

namespace LolaLaterList.Controls
{
	public class BrowserMenuItemList
	{ 		
		public static void addBrowserItems(Menu.MenuItemCollection menuItems, EventHandler handler)
		{
			foreach (String browser in LolaLaterList.BROWSERS)
			{
				String browserPath = MobileConfiguration.Settings[browser];
				// A browser whose setting is null or empty gets no item, so the menu offers only
				// configured browsers.
				if ((browserPath!=null)&&(!"".Equals(browserPath)))
				{
					BrowserMenuItem newMenuItem = new BrowserMenuItem(browser);
					newMenuItem.Text = "Open with " + browser;
					newMenuItem.Click += handler;
					menuItems.Add(newMenuItem);
				}
			}		    
		}
	
		public static void updateBrowserItems(Menu.MenuItemCollection menuItems, RilPage page)
		{
			foreach (MenuItem item in menuItems)
			{
				if (item is BrowserMenuItem)
				{
					BrowserMenuItem browserItem = (BrowserMenuItem) item;
					// For any status other than NotDownloaded, a browser stays enabled only if its
					// config says it opens local files. For a page that is not downloaded, every
					// browser item is enabled.
					if (page.DownloadStatus != DownloadStatus.NotDownloaded)
					{
						BrowserConfig bConfig = (BrowserConfig) LolaLaterList.BROWSER_CONFIGS[browserItem.BrowserName];
						browserItem.Enabled = bConfig.OpensLocalFiles;
					}
					else
					{
						browserItem.Enabled = true;
					}
				}
			}		    
		}

	}
	
	internal class BrowserMenuItem : MenuItem
	{
		private String browserName;
		
		public BrowserMenuItem(String browserName)
		: base()
		{
			this.browserName = browserName;
		}
		
		public String BrowserName { get { return browserName; } }
		
	}
}
