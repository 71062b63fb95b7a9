/*
 * Creates, places and registers the content windows and file browser of this device, and routes
 * the room's window messages to windows by guid. Picture and PDF windows arrive as events, while
 * movie and web page windows for published data are made directly; both paths go through
 * CreateWindow, which places the window, adds it to a stack of StackUiHandler and focuses it. An
 * incoming message is either a published window's JSON, which updates an existing window or opens
 * a new one at its published pose, or a change keyed by a window's guid. Focus events clear focus
 * on the other stack objects, and a placed-objects request is answered with one list per content
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.NORVATEC.UI;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.UI;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.NORVATEC.UI.Panel;
using VRMeeting.PlacedObjects;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The room's device of the NORVATEC UI: opens the content windows that the file displayers ask for (in the stack of
    /// the panel they were opened from, or at a place), the windows the room's members publish (movie and web page windows too), the file browser panel, passes the room's
    /// window messages (changes, requests for control) to their windows, and keeps one window in focus.
    /// </summary>
    public class NORVATECStackUiDevice : MonoBehaviour
    {
        [SerializeField]
        private GameObject picWindowPrefab;
        [SerializeField]
        private GameObject pdfWindowPrefab;
        [SerializeField]
        private GameObject movWindowPrefab;
        [SerializeField]
        private GameObject webPageWindowPrefab;
        [SerializeField]
        private GameObject fileBrowserPrefab;
        // Where each window of a stack stands from the one under it.
        [SerializeField]
        private Vector3 stackOffset = new Vector3(0.0f, 0.0f, -0.05f);

        /// <summary>
        /// Owns the stacks; the file browser and each window created here are added to one, which
        /// is how guid lookups, focus and placed-object lists find them.
        /// </summary>
        private readonly StackUiHandler stackUiHandler = new StackUiHandler();
        private NORVATECUiStackObj fileBrowser;

        public StackUiHandler StackUiHandler
        {
            get
            {
                return stackUiHandler;
            }
        }

        private void OnEnable()
        {
            // Each subscription is undone in OnDisable, so a disabled device neither opens windows
            // nor handles room messages.
            EventBus.StartListeningEvent<NORVATECCreatePicFileWindowEvent>(OnNORVATECCreatePicFileWindowEvent);
            EventBus.StartListeningEvent<NORVATECCreatePdfFileWindowEvent>(OnNORVATECCreatePdfFileWindowEvent);
            EventBus.StartListeningEvent<NORVATECSetFocusUiEvent>(OnNORVATECSetFocusUiEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerNORVATECContentWindowEvent>(OnContentWindowMessage);
            EventBus.StartListeningEvent<RetrieveContentWindowPlacedInfosEvent>(OnRetrieveContentWindowPlacedInfos);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECCreatePicFileWindowEvent>(OnNORVATECCreatePicFileWindowEvent);
            EventBus.StopListeningEvent<NORVATECCreatePdfFileWindowEvent>(OnNORVATECCreatePdfFileWindowEvent);
            EventBus.StopListeningEvent<NORVATECSetFocusUiEvent>(OnNORVATECSetFocusUiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerNORVATECContentWindowEvent>(OnContentWindowMessage);
            EventBus.StopListeningEvent<RetrieveContentWindowPlacedInfosEvent>(OnRetrieveContentWindowPlacedInfos);
        }

        /// <summary>The file browser panel: opened once, the root of the stack of the windows opened from it.</summary>
        public void OpenFileBrowser()
        {
            // Only the first call instantiates; later calls just focus the existing browser.
            if (null == fileBrowser)
            {
                fileBrowser = Instantiate(fileBrowserPrefab, transform.position, transform.rotation).GetComponent<NORVATECUiStackObj>();
                fileBrowser.name = fileBrowserPrefab.name;
                fileBrowser.SetupDeviceRef(this);
                // The browser joins the stack keyed by its own object, so windows opened with it
                // as parent panel stack onto it.
                stackUiHandler.GetStackOfPanel(fileBrowser.gameObject).uiObjs.Add(fileBrowser);
            }
            fileBrowser.IsFocus = true;
        }

        private void OnNORVATECCreatePicFileWindowEvent(NORVATECCreatePicFileWindowEvent inEvent)
        {
            NORVATECContentWindowBaseController tempWindow = CreateWindow(picWindowPrefab, inEvent.parentPanel, inEvent.hasPose, inEvent.position, inEvent.rotation);
            tempWindow.SetupContent(inEvent.dataPackage.fileData, inEvent.dataPackage.texture);
            // Windows rebuilt from a room member's publish carry isPublished and get the published
            // data after their content is set; windows opened locally stay unpublished.
            if (inEvent.isPublished)
            {
                tempWindow.ApplyPublishedData(inEvent.publishedData);
            }
        }

        private void OnNORVATECCreatePdfFileWindowEvent(NORVATECCreatePdfFileWindowEvent inEvent)
        {
            NORVATECContentWindowBaseController tempWindow = CreateWindow(pdfWindowPrefab, inEvent.parentPanel, inEvent.hasPose, inEvent.position, inEvent.rotation);
            // PDF windows are set up without a texture.
            tempWindow.SetupContent(inEvent.dataPackage.fileData, null);
            if (inEvent.isPublished)
            {
                tempWindow.ApplyPublishedData(inEvent.publishedData);
            }
        }

        private NORVATECContentWindowBaseController CreateWindow(GameObject inPrefab, GameObject inParentPanel, bool inHasPose, Vector3 inPos, Quaternion inRot)
        {
            NORVATECUiObjStackData tempStack = stackUiHandler.GetStackOfPanel(inParentPanel);
            Transform tempBase = null != inParentPanel ? inParentPanel.transform : transform;
            // A window with a parent panel, or one without a pose, is placed by stack: it takes
            // the base's rotation and sits stackOffset times (windows already in the stack + 1)
            // from the base, turned by that rotation. With the default offset and 2 windows in the
            // stack it lands at base + rotation * (0, 0, -0.15). Only a window with a pose and no
            // parent panel keeps the given position and rotation.
            if (null != inParentPanel || !inHasPose)
            {
                inRot = tempBase.rotation;
                inPos = tempBase.position + inRot * (stackOffset * (tempStack.uiObjs.Count + 1));
            }
            GameObject tempGo = Instantiate(inPrefab, inPos, inRot);
            tempGo.name = inPrefab.name;
            NORVATECContentWindowBaseController tempWindow = tempGo.GetComponent<NORVATECContentWindowBaseController>();
            tempWindow.SetupDeviceRef(this);
            // The window joins its stack before it is focused and returned; the count logged next
            // includes it.
            tempStack.uiObjs.Add(tempWindow);
            Debug.Log("[NORVATECStackUiDevice][CreateWindow] " + tempGo.name + ", windows in its stack : " + tempStack.uiObjs.Count);
            tempWindow.IsFocus = true;
            return tempWindow;
        }

        private void OnNORVATECSetFocusUiEvent(NORVATECSetFocusUiEvent inEvent)
        {
            foreach (NORVATECUiStackObj tempUi in stackUiHandler.AllUis)
            {
                // Clears focus on every other object and leaves the event's own object as it is;
                // nothing is set to focus here.
                if (tempUi != inEvent.uiObj && tempUi.IsFocus)
                {
                    tempUi.IsFocus = false;
                }
            }
        }

        /// <summary>The room's content windows for the placed-objects panel, each kind's whole list.</summary>
        private void OnRetrieveContentWindowPlacedInfos(RetrieveContentWindowPlacedInfosEvent inEvent)
        {
            EventBus.TriggerEvent(new ReturnDocumentPlacedInfosEvent(WindowPlacedInfos("pdf")));
            EventBus.TriggerEvent(new ReturnVideoPlacedInfosEvent(WindowPlacedInfos("mov")));
            EventBus.TriggerEvent(new ReturnImagePlacedInfosEvent(WindowPlacedInfos("pic")));
            EventBus.TriggerEvent(new ReturnWebBrowserPlacedInfosEvent(WindowPlacedInfos("web")));
        }

        private List<PlacedObjectInfo> WindowPlacedInfos(string inContentType)
        {
            // OfType skips stack objects that are not content windows, and ContentType must match
            // exactly, so each window lands in the one list of its type.
            return stackUiHandler.AllUis.OfType<NORVATECContentWindowBaseController>().Where(w => w.ContentType == inContentType)
                .Select(w => (PlacedObjectInfo)new ContentWindowPlacedInfo(w)).ToList();
        }

        /// <summary>A room member's window message: [json] publish or change, [guid] unpublish, [guid, ...] scale or transform, [guid, ownerId, requesterId] requests.</summary>
        private void OnContentWindowMessage(VRMeetingMultiplayerNORVATECContentWindowEvent inEvent)
        {
            string tempMyId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Handled first because its content[0] is JSON, while every other code's content[0] is
            // the window guid used in the lookup below.
            if (Code.NORVATECPublishContentWindow == inEvent.code)
            {
                OnPublishContentWindow(JsonUtility.FromJson<PublishedContentWindowData>((string)inEvent.content[0]));
                return;
            }
            NORVATECContentWindowBaseController tempWindow = stackUiHandler.FindUiByGuid((string)inEvent.content[0]) as NORVATECContentWindowBaseController;
            // A message for a window not opened on this device is only logged and dropped.
            if (null == tempWindow)
            {
                Debug.Log("[NORVATECStackUiDevice][OnContentWindowMessage] " + inEvent.code + " of a window not here");
                return;
            }
            switch (inEvent.code)
            {
                case Code.NORVATECUnpublishContentWindow:
                    // Closes with false, while the bar's own close button passes true.
                    tempWindow.CloseWindow(false);
                    break;
                case Code.NORVATECChangeContentWindowScale:
                    tempWindow.UpdateScale((Vector3)inEvent.content[1]);
                    // After applying the remote change the window records it into its published
                    // data, so that data holds the room's latest scale.
                    tempWindow.RecordTransformAndUpdateToPublishedContentWindowData();
                    break;
                case Code.NORVATECChangeContentWindowTransform:
                    tempWindow.UpdateTransformWithScale((Vector3)inEvent.content[1], (Quaternion)inEvent.content[2], (Vector3)inEvent.content[3]);
                    // Content holds position, rotation and scale in that order, as StopDragging
                    // sends them.
                    tempWindow.RecordTransformAndUpdateToPublishedContentWindowData();
                    break;
                case Code.NORVATECRequestControlContentWindow:
                    // content[1] is the owner id: only the owner's device shows the request UI,
                    // naming the requester from content[2].
                    if ((string)inEvent.content[1] == tempMyId)
                    {
                        tempWindow.ShowSomeoneRequestControlUi(true, (string)inEvent.content[2]);
                    }
                    break;
                case Code.NORVATECUnrequestControlContentWindow:
                    if ((string)inEvent.content[1] != tempMyId)
                    {
                        break;
                    }
                    // A requester who is already co-owner is giving control back, so the co-owner
                    // is removed; otherwise a waiting request is withdrawn and the owner's request
                    // UI is hidden.
                    if (tempWindow.MyPublishedContentWindowData.HasCoOwnerId((string)inEvent.content[2]))
                    {
                        tempWindow.RemoveCoOwner();
                    }
                    else
                    {
                        tempWindow.ShowSomeoneRequestControlUi(false, (string)inEvent.content[2]);
                    }
                    break;
                case Code.NORVATECRejectRequestControlContentWindow:
                    // Here content[2] is the requester: only that member's device clears its
                    // waiting UI and calls its view's unrequest handler.
                    if ((string)inEvent.content[2] == tempMyId)
                    {
                        tempWindow.ShowWaitingRequestControlUi(false);
                        tempWindow.StatusBar.StatusBarView.OnUnRequestControlBtnClick();
                    }
                    break;
            }
        }

        /// <summary>A window a room member published (opened here at its place) or changed.</summary>
        private void OnPublishContentWindow(PublishedContentWindowData inData)
        {
            NORVATECContentWindowBaseController tempWindow = stackUiHandler.FindUiByGuid(inData.guid) as NORVATECContentWindowBaseController;
            // A guid already here means an update of a window this device has, not a new window.
            if (null != tempWindow)
            {
                tempWindow.ApplyPublishedData(inData);
                return;
            }
            // A window made from published data knows its file only by the name and folder in that
            // data.
            FileOpUiEvents.SingleFileData tempFile = new FileOpUiEvents.SingleFileData();
            tempFile.name = inData.filename;
            tempFile.underFolder = inData.underFolder;
            Vector3 tempPos = new Vector3(inData.posX, inData.posY, inData.posZ);
            Quaternion tempRot = Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            switch (inData.contentType)
            {
                case "pic":
                    // Picture and PDF windows go through the same create events as local ones,
                    // with the published position, rotation and data and no decoded texture.
                    EventBus.TriggerEvent(new NORVATECCreatePicFileWindowEvent(Hand.RIGHT, new NORVATECPicDataPackage(tempFile, null, false), tempPos, tempRot, true, inData));
                    break;
                case "pdf":
                    EventBus.TriggerEvent(new NORVATECCreatePdfFileWindowEvent(Hand.RIGHT, new NORVATECPdfDataPackage(tempFile), tempPos, tempRot, true, inData));
                    break;
                case "mov":
                case "web":
                    // Movie and web page windows are made here with no parent panel and a pose, so
                    // CreateWindow keeps the published position and rotation.
                    tempWindow = CreateWindow("mov" == inData.contentType ? movWindowPrefab : webPageWindowPrefab, null, true, tempPos, tempRot);
                    tempWindow.SetupContent(tempFile, null);
                    tempWindow.ApplyPublishedData(inData);
                    break;
                default:
                    // An unknown content type opens nothing.
                    Debug.LogError("[NORVATECStackUiDevice][OnPublishContentWindow] No window for content type : " + inData.contentType);
                    break;
            }
        }
    }
}
