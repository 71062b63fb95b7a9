/*
 * Each time the panel is enabled, it asks the web service for the file list of the current file
 * room, using that room's token. On success, it rebuilds the rows by cloning a template, and each
 * row's press goes to ShowFile. ShowFile picks the picture or PDF displayer by file extension. A
 * failed request is logged and raised as a FileRequestErrorEvent. The close button destroys the
 * panel, and OnDestroy then takes it out of its UI stack.
 */
using System.IO;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>
    /// The file browser panel: lists the files of the user's room (the web service's file list, by the session token), one
    /// item a file; a chosen picture or PDF shows in its displayer, whose Open opens it as a content window.
    /// </summary>
    public class NORVATECPanelFileBrowserController : NORVATECUiStackObj
    {
        [SerializeField]
        private Transform fileListRoot;
        [SerializeField]
        private GameObject fileItemTemplate;
        [SerializeField]
        private NORVATECFileDisplayerForPic picDisplayer;
        [SerializeField]
        private NORVATECFileDisplayerForPdf pdfDisplayer;

        /// <summary>
        /// The list is requested on every enable, not only the first, so a panel that is shown
        /// again fetches a fresh list.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            RequestFileList();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A null result means the panel is in no stack, so there is nothing to remove.
            NORVATECUiObjStackData tempStack = SearchUiInWhichStack();
            if (null != tempStack)
            {
                tempStack.uiObjs.Remove(this);
            }
        }

        private void RequestFileList()
        {
            FileAndTokenData tempData = new FileAndTokenData();
            tempData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The path is always empty here, so only the token chooses what is listed.
            tempData.filepath = string.Empty;
            new VrMeetingWebServiceHelper().GetFileListRequest(tempData, OnFileListComplete, (string inErr) =>
            {
                Debug.LogError("[NORVATECPanelFileBrowserController][RequestFileList] " + inErr);
                EventBus.TriggerEvent(new FileRequestErrorEvent(inErr));
            });
        }

        private void OnFileListComplete(FileOpUiEvents.ShowFileListEvent inList)
        {
            // The template sits under the same root and is the source of every clone, so it is the
            // only child kept.
            foreach (Transform tempOld in fileListRoot)
            {
                if (tempOld.gameObject != fileItemTemplate)
                {
                    Destroy(tempOld.gameObject);
                }
            }
            foreach (FileOpUiEvents.SingleFileData tempFile in inList.files)
            {
                // Clones are activated explicitly, which allows the template itself to stay
                // inactive. The label lookup passes true so that it also finds an inactive text.
                GameObject tempItem = Instantiate(fileItemTemplate, fileListRoot);
                tempItem.name = tempFile.name;
                tempItem.SetActive(true);
                tempItem.GetComponentInChildren<TextMeshProUGUI>(true).text = tempFile.name;
                // In C# 5 and later, each foreach pass captures its own tempFile, so every row
                // opens its own file and not the last one.
                tempItem.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => ShowFile(tempFile));
            }
            Debug.Log("[NORVATECPanelFileBrowserController][OnFileListComplete] files : " + inList.files.Length);
        }

        /// <summary>Shows the file in the displayer of its kind (pictures and PDFs), the other one hidden.</summary>
        public void ShowFile(FileOpUiEvents.SingleFileData inFile)
        {
            // The extension is compared in lower case. For example, "Plan.JPG" gives ".jpg" and
            // shows as a picture, and "a.pdf" goes to the PDF displayer. "notes.txt", or a name
            // with no extension, is only logged and leaves both displayers as they were.
            string tempExt = Path.GetExtension(inFile.name).ToLowerInvariant();
            bool tempIsPic = tempExt == ".png" || tempExt == ".jpg" || tempExt == ".jpeg";
            bool tempIsPdf = tempExt == ".pdf";
            if (!tempIsPic && !tempIsPdf)
            {
                Debug.Log("[NORVATECPanelFileBrowserController][ShowFile] No displayer for " + inFile.name);
                return;
            }
            NORVATECFileDisplayerBase tempShown = tempIsPic ? (NORVATECFileDisplayerBase)picDisplayer : pdfDisplayer;
            NORVATECFileDisplayerBase tempHidden = tempIsPic ? (NORVATECFileDisplayerBase)pdfDisplayer : picDisplayer;
            // The other displayer is hidden first, so at most one of the two is visible after a
            // file is chosen.
            tempHidden.Hide();
            tempShown.Show(inFile, null, null, null, true);
        }

        public void OnCloseBtnPressUp()
        {
            Debug.Log("[NORVATECPanelFileBrowserController][OnCloseBtnPressUp]");
            // Destroying the panel triggers OnDestroy above, which removes it from its stack.
            Destroy(gameObject);
        }
    }
}
