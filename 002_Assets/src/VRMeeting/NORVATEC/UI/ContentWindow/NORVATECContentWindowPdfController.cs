/*
 * Shows a PDF one page at a time. Setup first asks the web service for the page count and only
 * then shows page 1. Each page request returns image bytes that are loaded into a texture and
 * handed to the base window's SetupContent. The prev/next buttons move curPage, and the zoom
 * buttons step zoom within minZoom..maxZoom. A zoom change scales zoomRoot and updates the PDF
 * status bar's zoom value and zoom buttons.
 */
using System.Globalization;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// A PDF window: the document's pages (the web service's page images) turned by the bar's page buttons, and its zoom.
    /// </summary>
    public class NORVATECContentWindowPdfController : NORVATECContentWindowBaseController
    {
        /// <summary>
        /// Each zoom button click moves zoom by this amount; from 1.0, two zoom-in clicks give 1.5.
        /// </summary>
        [SerializeField]
        private float zoomStep = 0.25f;
        [SerializeField]
        private float minZoom = 0.5f;
        [SerializeField]
        private float maxZoom = 2.0f;
        [SerializeField]
        private Transform zoomRoot;

        /// <summary>
        /// curPage is 1-based and kept within 1..totalPage by ShowPage.
        /// </summary>
        private int curPage;
        private int totalPage;
        private float zoom = 1.0f;

        private NORVATECStatusBarForPdfWindowView PdfBarView
        {
            get
            {
                return statusBar.StatusBarView as NORVATECStatusBarForPdfWindowView;
            }
        }

        public override void SetupContent(FileOpUiEvents.SingleFileData inFileData, Texture inTexture)
        {
            base.SetupContent(inFileData, inTexture);
            // Applies the current zoom (clamped) so the bar's zoom value and buttons are set
            // before any page arrives.
            SetZoom(zoom);
            FileAndTokenData tempFile = new FileAndTokenData();
            tempFile.filepath = inFileData.name;
            tempFile.underFolder = inFileData.underFolder;
            tempFile.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            new VrMeetingWebServiceHelper().GetPdfTotalPagesRequest(tempFile, (string inStr) =>
            {
                // The reply is the page count as decimal text, parsed independently of the device
                // culture.
                totalPage = int.Parse(inStr, CultureInfo.InvariantCulture);
                // Page 1 is requested only after the count is known, because ShowPage clamps
                // against totalPage.
                ShowPage(1);
            }, (string inErr) => Debug.LogError("[NORVATECContentWindowPdfController][SetupContent] " + inErr));
        }

        public void OnPrevPageBtnClick()
        {
            ShowPage(curPage - 1);
        }

        public void OnNextPageBtnClick()
        {
            ShowPage(curPage + 1);
        }

        public void OnZoomInBtnClick()
        {
            SetZoom(zoom + zoomStep);
        }

        public void OnZoomOutBtnClick()
        {
            SetZoom(zoom - zoomStep);
        }

        private void ShowPage(int inPage)
        {
            // With totalPage 5 on page 5, next gives 6 and clamps to 5, so page 5 is requested
            // again; prev on page 1 stays on 1.
            curPage = Mathf.Clamp(inPage, 1, totalPage);
            PdfBarView.SetPageText(curPage, totalPage);
            FilePdfInputData tempPage = new FilePdfInputData();
            tempPage.filepath = FileData.name;
            tempPage.underFolder = FileData.underFolder;
            tempPage.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempPage.PageIndex = curPage;
            new VrMeetingWebServiceHelper().OpenPdfPageIndexRequest(tempPage, (byte[] inData, string inPath) =>
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D tempTexture = new Texture2D(2, 2);
                tempTexture.LoadImage(inData);
                // Calls the base directly, because this class's override would request the page
                // count and reload page 1.
                base.SetupContent(FileData, tempTexture);
                Destroy(tempTexture);
            }, null, (string inErr) => Debug.LogError("[NORVATECContentWindowPdfController][ShowPage] " + inErr));
        }

        private void SetZoom(float inZoom)
        {
            // From 1.75, zoom in gives 2.0; another click gives 2.25, which clamps to 2.0 and
            // disables the zoom-in button.
            zoom = Mathf.Clamp(inZoom, minZoom, maxZoom);
            // zoomRoot is optional; without it, zoom changes only the bar's display.
            if (null != zoomRoot)
            {
                zoomRoot.localScale = new Vector3(zoom, zoom, 1.0f);
            }
            PdfBarView.SetZoomValue(zoom);
            PdfBarView.SetZoomInBtnEnable(zoom < maxZoom);
            PdfBarView.SetZoomOutBtnEnable(zoom > minZoom);
        }
    }
}
