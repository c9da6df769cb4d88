/*
 * Keeps the pages in four collections that must stay in step: allPages keyed by Id, the read and
 * unread lists that the tabs display, and localPages keyed by URL for pages whose source is Local.
 * Each mutating method updates every collection the page belongs to and sets modelChanged, which
 * saveModel clears after writing through LLLFile. Removing pages also deletes any saved offline
 * copy through LocalPageHelper. search filters a given list with one of the ISearchComparer
 * classes at the end of the file.
 */
using System;
using System.Collections;
using RilTabPage = LolaLaterList.RilTabPage;
using LolaLaterList.Downloading;
using LolaLaterList.Sys;
using LolaLaterList;

namespace LolaLaterList
{
    public class LolaLaterListModel
    {
        /// <summary>
        /// Starts true, so a new model counts as unsaved; callers check ModelChanged before saving.
        /// </summary>
        private bool modelChanged = true;

        private ArrayList unreadPages, readPages;
        private Hashtable localPages;
        public Hashtable allPages;

        public ArrayList LocalPages
        {
            get
            {
                // Returns a new list on each call, so callers can iterate it while pages are
                // removed from the table.
                return new ArrayList(localPages.Values);
            }
        }
        public ArrayList UnreadPages
        {
            get { return unreadPages; }
        }
        public ArrayList ReadPages
        {
            get { return readPages; }
        }
        public Hashtable AllPages
        {
            get { return allPages; }
            set { allPages = value; }
        }

        public LolaLaterListModel()
        {
            readPages = new ArrayList();
            unreadPages = new ArrayList();

            localPages = new Hashtable();
            allPages = new Hashtable();
        }

        /// <summary>
        /// Moves a page between the read and unread lists and returns {srcIdx, destIdx}. For a read
        /// page, changeList moves it to unread, the unread list is re-sorted, srcIdx stays 0 and
        /// destIdx gets the index the page had in the read list. For an unread page, srcIdx is its
        /// former unread index and destIdx the last read index, where it was appended: with 4 read
        /// pages before, destIdx is 4.
        /// </summary>
        public int[] changePage(RilPage page)
        {
            int srcIdx = 0, destIdx = 0;
            int[] res = new int[2];
            if (page.Read)
            {
                destIdx = changeList(page, readPages, unreadPages);
                sortUnRead();
            }
            else
            {
                srcIdx = changeList(page, unreadPages, readPages);
                destIdx = readPages.Count - 1;
            }
            res[0] = srcIdx;
            res[1] = destIdx;

            return res;
        }

        /// <summary>
        /// Returns the page's index in list1 before removal, or -1 when the page is absent and
        /// nothing moves; Read is flipped only on a real move, so the flag keeps matching the list
        /// that holds the page.
        /// </summary>
        private int changeList(RilPage page, ArrayList list1, ArrayList list2)
        {
            int srcIdx = list1.IndexOf(page);
            if (srcIdx != -1)
            {
                list1.RemoveAt(list1.IndexOf(page));
                list2.Add(page);

                // we won't check for the page type;
                // if the page has changed its read status, then we want that
                // change to happen in the tracked local copy of the page as well 
                page.Read = !page.Read;

                modelChanged = true;
            }

            return srcIdx;
        }

        public void addPage(RilPage page)
        {
            // The indexer replaces any page with the same Id, but localPages.Add throws
            // ArgumentException when a local page with the same URL is already present.
            allPages[page.Id] = page;
            if (page.Read)
            {
                ReadPages.Add(page);
            }
            else
            {
                UnreadPages.Add(page);
            }

            if (page.Source == PageSource.Local)
            {
                localPages.Add(page.PageUrl, page);
            }
            modelChanged = true;
        }

        public void removeUnreadPage(RilPage page)
        {
            // Only the unread list is searched, so the page is expected to be unread; a downloaded
            // copy is deleted along with the entry.
            UnreadPages.Remove(page);
            AllPages.Remove(page.Id);
            if (page.Source == PageSource.Local)
            {
                localPages.Remove(page.PageUrl);
            }
            if (page.DownloadStatus == DownloadStatus.Downloaded)
            {
                LocalPageHelper.removeSavedPage(page);
            }

            modelChanged = true;
        }

        /// <summary>
        /// oldPage must be in the unread list, since otherwise IndexOf gives -1 and the assignment
        /// throws. The new page takes over the old one's download state and saved location, so the
        /// offline copy stays linked.
        /// </summary>
        public void updateUnreadPage(RilPage oldPage, RilPage newPage)
        {
            AllPages[oldPage.Id] = newPage;
            int pageIdx = UnreadPages.IndexOf(oldPage);
            UnreadPages[pageIdx] = newPage;
            newPage.DownloadStatus = oldPage.DownloadStatus;
            newPage.SavedFileName = oldPage.SavedFileName;
            newPage.SavedDir = oldPage.SavedDir;
            modelChanged = true;
        }

        public RilPage getLocalPage(String pageUrl)
        {
            return (RilPage)localPages[pageUrl];
        }

        /// <summary>
        /// Replaces a locally added page with its version from the server. The local entry is first
        /// removed from every collection; the new page is added only if it is unread, and then
        /// inherits the local page's saved copy, while a read newPage is left out of the model.
        /// </summary>
        public void applyRilPage(RilPage localPage, RilPage newPage)
        {
            // remove old
            allPages.Remove(localPage.Id);
            if (localPage.Read)
            {
                readPages.Remove(localPage);
            }
            else
            {
                unreadPages.Remove(localPage);
            }
            localPages.Remove(localPage.PageUrl);

            if (!newPage.Read)
            {
                // add new
                addPage(newPage);
                newPage.DownloadStatus = localPage.DownloadStatus;
                newPage.SavedFileName = localPage.SavedFileName;
                newPage.SavedDir = localPage.SavedDir;
            }
            modelChanged = true;
        }

        public void sortUnRead()
        {
            // RilPageComparer puts the newest Updated value first and breaks ties by title.
            this.UnreadPages.Sort(new RilPageComparer());
        }

        /// <summary>
        /// text is lowercased once here and each comparer lowercases the page field, so matching is
        /// a case-insensitive substring test and an empty text matches every page. Any criterion
        /// other than TitleIncl or UrlIncl searches both title and URL. The result is a new list,
        /// and the source list is left unchanged.
        /// </summary>
        public ArrayList search(ArrayList list, String text, SearchByCriterion criterion)
        {
            ArrayList matchedPages = new ArrayList();

            text = text.ToLower();

            ISearchComparer comparer = null;
            switch (criterion)
            {
                case SearchByCriterion.TitleIncl:
                    comparer = new TitleInclComparer();
                    break;
                case SearchByCriterion.UrlIncl:
                    comparer = new UrlInclComparer();
                    break;
                case SearchByCriterion.TitleUrlIncl:
                default:
                    comparer = new TitleUrlInclComparer();
                    break;
            }
            foreach (RilPage page in list)
            {
                if (comparer.matchesValue(page, text))
                {
                    matchedPages.Add(page);
                }

            }
            return matchedPages;
        }

        public void clearModel()
        {
            // Saved files are removed while the page entries still exist, and only then is every
            // collection emptied.
            foreach (RilPage page in allPages.Values)
            {
                if (page.DownloadStatus == DownloadStatus.Downloaded)
                {
                    LocalPageHelper.removeSavedPage(page);
                }
            }

            allPages.Clear();
            unreadPages.Clear();
            readPages.Clear();
            localPages.Clear();
            modelChanged = true;
        }

        public void clearLocalPages(bool read)
        {
            // Keys are gathered and removed after the loop because removing from localPages while
            // enumerating its Values would throw InvalidOperationException.
            ArrayList removedLocalKeys = new ArrayList();
            ArrayList pagesToClear = read ? readPages : unreadPages;

            // Only local pages with the requested read state are cleared: for read = true, a local
            // unread page stays.
            foreach (RilPage localPage in localPages.Values)
            {
                if (localPage.Read == read)
                {
                    pagesToClear.Remove(localPage);
                    allPages.Remove(localPage.Id);
                    removedLocalKeys.Add(localPage.PageUrl);

                    if (localPage.DownloadStatus == DownloadStatus.Downloaded)
                    {
                        LocalPageHelper.removeSavedPage(localPage);
                    }

                    modelChanged = true;
                }
            }
            if (removedLocalKeys.Count > 0)
            {
                foreach (String key in removedLocalKeys)
                {
                    localPages.Remove(key);
                }
                removedLocalKeys.Clear();
            }
        }

        public void createAddLocalPage(String url, String title)
        {
            RilPage newPage = new RilPage();
            newPage.PageUrl = url;
            newPage.Title = title;
            newPage.Source = PageSource.Local;
            newPage.Updated = TimeStamp.DateTime2TimeStamp(DateTime.Now);
            // The Id is built from the creation time stamp: Updated 1000 gives Id "LLL1000".
            newPage.Id = "LLL" + newPage.Updated;

            this.addPage(newPage);
        }


        public void saveModel()
        {
            // The write comes before the flag is cleared, so if LLLFile.saveModel throws the model
            // stays marked as changed.
            LLLFile.saveModel(this);
            modelChanged = false;
        }

        public bool ModelChanged
        {
            get { return modelChanged; }
            set { modelChanged = value; }
        }
    }

    // comparers

    class TitleInclComparer : ISearchComparer
    {
        /// <summary>
        /// value is expected already lowercased, as search passes it.
        /// </summary>
        public bool matchesValue(RilPage page, String value)
        {
            return page.Title.ToLower().Contains(value);
        }

    }

    class UrlInclComparer : ISearchComparer
    {
        public bool matchesValue(RilPage page, String value)
        {
            return page.PageUrl.ToLower().Contains(value);
        }
    }

    class TitleUrlInclComparer : ISearchComparer
    {
        /// <summary>
        /// Matches when either the title or the URL contains value.
        /// </summary>
        public bool matchesValue(RilPage page, String value)
        {
            return page.Title.ToLower().Contains(value) ||
                    page.PageUrl.ToLower().Contains(value);
        }
    }
}
