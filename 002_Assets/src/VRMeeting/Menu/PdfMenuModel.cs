/*
 * Keeps one opened document's file, folder and blob info, its current page (counted from 1), its
 * page count and the page image URLs the web service has returned. It also builds the requests for
 * all of these. OpenPdfFile resets this state and requests page 1. RequestPage downloads a page
 * and records its URL. GetPdfTotalPageNum asks for the count, which the caller writes back into
 * TotalPageNum. UpdatePageInfo moves the index within 1..TotalPageNum, and ClosePdf unshares a
 * shared file. PageInput builds each page request from the current file room's token and the local
 * user's id.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The document a viewer shows: its file, pages (each an image the web service makes) and the current page.
    /// </summary>
    public class PdfMenuModel
    {
        /// <summary>
        /// PptMenuModel hides this enum with its own, whose first two values match these, so a cast
        /// between the two keeps its meaning.
        /// </summary>
        public enum PageAct
        {
            PagePrev,
            PageNext
        }

        /// <summary>
        /// Maps a page index to the URL reported for it; entries are added only as pages are
        /// requested, and all are dropped when another file opens.
        /// </summary>
        private readonly Dictionary<int, string> pageUrls = new Dictionary<int, string>();

        public string Filename { get; private set; }

        public string UnderFolder { get; private set; }

        public FileOpUiEvents.FileBlobInfoData BlobInfoData { get; private set; }

        public int CurrentPageIndex { get; private set; } = 1;

        public int TotalPageNum { get; set; }

        public void OpenPdfFile(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData blobInfoData, WebRequestDownloadComplete cb)
        {
            Filename = filename;
            UnderFolder = underFolder;
            BlobInfoData = blobInfoData;
            CurrentPageIndex = 1;
            pageUrls.Clear();
            // Clearing the cache here stops URLs from the previous file being returned for this
            // one.
            RequestPage(CurrentPageIndex, cb);
        }

        /// <summary>Asks the web service for the page's image, then downloads it.</summary>
        public void RequestPage(int pageIndex, WebRequestDownloadComplete cb)
        {
            // The third callback stores the URL under the requested index, so a page requested
            // twice keeps the latest URL; cb receives the downloaded data.
            new VrMeetingWebServiceHelper().OpenPdfPageIndexRequest(PageInput(pageIndex), cb, url => pageUrls[pageIndex] = url,
                err => Debug.LogError("[PdfMenuModel][RequestPage] page " + pageIndex + ": " + err));
        }

        public bool GetPdfTotalPageNum(CallbackDefs.StringDelegate cb)
        {
            FileRoomData room = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
            // Without a current file room there is no token to send, so no request is made and
            // false tells the caller that cb will not run.
            if (null == room)
            {
                Debug.LogError("[PdfMenuModel][GetPdfTotalPageNum] no file room");
                return false;
            }
            FileAndTokenData fileAndToken = new FileAndTokenData { filepath = Filename, underFolder = UnderFolder, token = room.token };
            new VrMeetingWebServiceHelper().GetPdfTotalPagesRequest(fileAndToken, cb, err => Debug.LogError("[PdfMenuModel][GetPdfTotalPageNum] " + err));
            return true;
        }

        public void UpdatePageInfo(PageAct pageAct)
        {
            if (pageAct == PageAct.PagePrev)
            {
                CurrentPageIndex = Mathf.Max(1, CurrentPageIndex - 1);
            }
            else
            {
                // The upper bound is TotalPageNum as last set: from page 3 of 3, PageNext stays at
                // 3, and while TotalPageNum is still 0 the result is 0.
                CurrentPageIndex = Mathf.Min(TotalPageNum, CurrentPageIndex + 1);
            }
        }

        public string GetUrlByPageIndex(int pageIndex)
        {
            string url;
            // A page that was never requested yields an empty string rather than null.
            return pageUrls.TryGetValue(pageIndex, out url) ? url : string.Empty;
        }

        /// <summary>Closes the file; a shared one is first marked unshared at the web service.</summary>
        public void ClosePdf(bool isShared, bool isImmediately, CallbackDefs.StringDelegate cb, CallbackDefs.StringDelegate errCb)
        {
            Debug.Log("[PdfMenuModel][ClosePdf] " + Filename + " isShared: " + isShared + ", immediately: " + isImmediately);
            // An unshared file needs no service call, so cb runs at once with an empty string.
            if (!isShared)
            {
                cb(string.Empty);
                return;
            }
            FilePdfInputData input = PageInput(CurrentPageIndex);
            input.IsShare = false;
            new VrMeetingWebServiceHelper().SetPdfShareStatusRequest(input, false, cb, errCb);
        }

        public void OnClosePdfComplete(string inStr)
        {
            Debug.Log("[PdfMenuModel][OnClosePdfComplete] " + Filename);
        }

        public void OnClosePdfError(string inStr)
        {
            Debug.LogError("[PdfMenuModel][OnClosePdfError] " + Filename + ": " + inStr);
        }

        protected FilePdfInputData PageInput(int pageIndex)
        {
            return new FilePdfInputData
            {
                version = Version.GetFullVersion(),
                filepath = Filename,
                underFolder = UnderFolder,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                PageIndex = pageIndex
            };
        }
    }
}
