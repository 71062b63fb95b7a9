/*
 * Drives a presentation viewer in two display modes. ShowPpt downloads a page image through the
 * model and draws it. The two HLS completion handlers parse the service's MovieHlsData reply,
 * start the stream on the screen and broadcast the page to the room. Both paths clear the waiting
 * state and raise PptStatusCompleteEvent once the screen is updated.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of the presentation viewer: its pages as images; while shared, the current page plays as HLS video on the
    /// screen and the room is told which page plays.
    /// </summary>
    public abstract class PptMenuController : SubMenuController
    {
        protected PptMenuModel pptViewerModel;
        protected PdfMenuView displayScreenMenuView;

        protected override void SetMenuView(MenuView view)
        {
            displayScreenMenuView = view as PdfMenuView;
        }

        protected override void CreateMenuModel()
        {
            pptViewerModel = new PptMenuModel();
        }

        protected void ShowPpt(string filename, int pageIndex)
        {
            Debug.Log("[PptMenuController][ShowPpt] " + filename + " page " + pageIndex);
            EventBus.TriggerEvent(new WaitForRequestEvent(true));
            pptViewerModel.RequestPage(pageIndex, (data, path) =>
            {
                displayScreenMenuView.SetDisplayTexture(data);
                EventBus.TriggerEvent(new WaitForRequestEvent(false));
                EventBus.TriggerEvent(new PptStatusCompleteEvent());
            });
        }

        protected virtual void OnGetPptTotalPageNumRequestComplete(string str)
        {
            int total;
            // The reply may be a quoted number: "12" with its quotes becomes 12, and anything that
            // does not parse sets 0.
            pptViewerModel.TotalPageNum = int.TryParse(str.Trim('"'), out total) ? total : 0;
            Debug.Log("[PptMenuController][OnGetPptTotalPageNumRequestComplete] total: " + pptViewerModel.TotalPageNum);
        }

        protected void OnSharePptHlsComplete(string inStr)
        {
            MovieHlsData hls = PlayPage(inStr);
            // The page broadcast is the model's CurrentPageIndex when the reply arrives, not the
            // index the request was built with.
            VRMeetingMultiplayerManager.instance.SendSharePptHlsMessage(pptViewerModel.Filename, pptViewerModel.UnderFolder, pptViewerModel.CurrentPageIndex, hls.GetHlsFullUrl());
        }

        protected void OnPptChangePageHlsComplete(string inStr)
        {
            MovieHlsData hls = PlayPage(inStr);
            VRMeetingMultiplayerManager.instance.SendChangePptPageHlsMessage(pptViewerModel.Filename, pptViewerModel.UnderFolder, pptViewerModel.CurrentPageIndex, hls.GetHlsFullUrl());
        }

        private MovieHlsData PlayPage(string inStr)
        {
            // The reply is JSON for MovieHlsData; its full URL is played here and also returned
            // for the callers to send.
            MovieHlsData hls = JsonUtility.FromJson<MovieHlsData>(inStr);
            Debug.Log("[PptMenuController][PlayPage] page " + pptViewerModel.CurrentPageIndex + ": " + hls.GetHlsFullUrl());
            displayScreenMenuView.PlayVideo(hls.GetHlsFullUrl());
            EventBus.TriggerEvent(new WaitForRequestEvent(false));
            EventBus.TriggerEvent(new PptStatusCompleteEvent());
            return hls;
        }
    }
}
