using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of the PDF viewer: opens the document, shows a page on the display screen and keeps the page count.
    /// </summary>
    public abstract class PdfMenuController : SubMenuController
    {
        protected PdfMenuModel pdfViewerModel;
        protected PdfMenuView displayScreenMenuView;

        protected override void SetMenuView(MenuView view)
        {
            displayScreenMenuView = view as PdfMenuView;
        }

        protected override void CreateMenuModel()
        {
            pdfViewerModel = new PdfMenuModel();
        }

        /// <summary>Shows the page (waiting for the request meanwhile); onShown runs once it is on the screen.</summary>
        protected void ShowPdf(string filename, string underFolder, int pageIndex, float moveX, float moveY, float scale, CallbackDefs.VoidDelegate onShown)
        {
            Debug.Log("[PdfMenuController][ShowPdf] " + underFolder + filename + " page " + pageIndex + " at (" + moveX + ", " + moveY + ", " + scale + ")");
            EventBus.TriggerEvent(new WaitForRequestEvent(true));
            pdfViewerModel.RequestPage(pageIndex, (data, path) =>
            {
                displayScreenMenuView.SetDisplayTexture(data);
                EventBus.TriggerEvent(new WaitForRequestEvent(false));
                onShown?.Invoke();
            });
        }

        protected virtual void OnGetPdfTotalPageNumRequestComplete(string inStr)
        {
            int total;
            pdfViewerModel.TotalPageNum = int.TryParse(inStr.Trim('"'), out total) ? total : 0;
            Debug.Log("[PdfMenuController][OnGetPdfTotalPageNumRequestComplete] total: " + pdfViewerModel.TotalPageNum);
        }
    }
}
