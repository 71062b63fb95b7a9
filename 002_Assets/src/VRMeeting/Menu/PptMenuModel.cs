/*
 * Reuses the document model's file state, page cache and paging for a presentation. It adds
 * requests that convert a page to an HLS stream and that close the presentation at the web
 * service. Presentations open with no blob info.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The presentation a viewer shows: its pages as images, and, while shared, the current page as HLS video.
    /// </summary>
    public class PptMenuModel : PdfMenuModel
    {
        /// <summary>
        /// Hides the base PageAct; PagePrev and PageNext keep the base's numeric values, which the
        /// cast in UpdatePageInfo relies on.
        /// </summary>
        public new enum PageAct
        {
            PagePrev,
            PageNext,
            PageReplay
        }

        public void OpenPptFile(string filename, string underFolder, WebRequestDownloadComplete cb)
        {
            OpenPdfFile(filename, underFolder, null, cb);
        }

        public void GetPptTotalPageNum(CallbackDefs.StringDelegate cb)
        {
            GetPdfTotalPageNum(cb);
        }

        public void UpdatePageInfo(PageAct pageAct)
        {
            // PageReplay leaves CurrentPageIndex as it is; the other two are cast by value to the
            // base enum and clamped there.
            if (pageAct != PageAct.PageReplay)
            {
                UpdatePageInfo((PdfMenuModel.PageAct)pageAct);
            }
        }

        /// <summary>Asks the web service for the page converted to HLS (its MovieHlsData as JSON).</summary>
        public void OpenPptFileHls(string filename, string underFolder, int pageIndex, CallbackDefs.StringDelegate cb)
        {
            Debug.Log("[PptMenuModel][OpenPptFileHls] " + underFolder + filename + " page " + pageIndex);
            new VrMeetingWebServiceHelper().OpenPptHlsRequest(PageInput(pageIndex), cb, err => Debug.LogError("[PptMenuModel][OpenPptFileHls] " + err));
        }

        public void RequestPptPageIndexHls(CallbackDefs.StringDelegate cb)
        {
            // Uses the model's own file and current page, so any page change through
            // UpdatePageInfo has to come before this call.
            OpenPptFileHls(Filename, UnderFolder, CurrentPageIndex, cb);
        }

        public void ClosePptHls(bool immediately, CallbackDefs.StringDelegate cb, CallbackDefs.StringDelegate errCb)
        {
            Debug.Log("[PptMenuModel][ClosePptHls] immediately: " + immediately);
            new VrMeetingWebServiceHelper().ClosePptRequest(FileInput(), cb, errCb);
        }

        public void ClosePptRtsp()
        {
            // Sends the same request as ClosePptHls, but reports through this model's own logging
            // callbacks.
            new VrMeetingWebServiceHelper().ClosePptRequest(FileInput(), OnClosePptComplete, OnClosePptError);
        }

        public void OnClosePptComplete(string inStr)
        {
            Debug.Log("[PptMenuModel][OnClosePptComplete] " + Filename);
        }

        public void OnClosePptError(string inStr)
        {
            Debug.LogError("[PptMenuModel][OnClosePptError] " + Filename + ": " + inStr);
        }

        private FileAndTokenData FileInput()
        {
            // Dereferences the current file room directly, so it throws when there is none;
            // GetPdfTotalPageNum checks for that case.
            return new FileAndTokenData { filepath = Filename, underFolder = UnderFolder, token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token };
        }
    }
}
