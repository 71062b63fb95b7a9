/*
 * Holds one content window's file data and its own copy of the preview texture, and moves the
 * window between a private state and a published one. Publishing builds a
 * PublishedContentWindowData, records the transform, blocks input while the web service stores it,
 * then applies the server's reply and sends a room message. Unpublishing reverses this and first
 * takes the window off any big screen. Casting saves the pre-cast transform, moves the window into
 * a screen slot and sends the new transform, publishing the window first if it is still private.
 * On destroy the controller frees its texture copy and leaves its UI stack.
 */
using System;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.NORVATECBigScreen;
using VRMeeting.Users;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>
    /// A content window (a picture, a PDF, ...) of the UI stack: its content, publishing it to the room through the web
    /// service (the room's members get it by a room message), casting it to a big screen, its co-owner, and closing it.
    /// </summary>
    public class NORVATECContentWindowBaseController : NORVATECUiStackObj
    {
        // The content's type as the published data and the permanent-room rules name it: pic, pdf, mov, ...
        [SerializeField]
        private string contentType;
        [SerializeField]
        private RawImage contentImage;

        /// <summary>
        /// Set by SetupContent, and Publish and Unpublish read its name, so SetupContent must run
        /// before either of them.
        /// </summary>
        private FileOpUiEvents.SingleFileData fileData;
        /// <summary>
        /// The Texture2D this window created and owns. It stays null when the given texture is not
        /// a Texture2D or there is no content image.
        /// </summary>
        private Texture2D shownCopy;
        /// <summary>
        /// -1 while the window is on no big screen; otherwise the index of the screen showing it.
        /// </summary>
        private int castScreenIndex = -1;
        /// <summary>
        /// Saved only at the first cast and restored by UncastFromBigScreen, so moving from one
        /// screen to another still returns the window to where it was before casting.
        /// </summary>
        private Vector3 posBeforeCast;
        private Quaternion rotBeforeCast;
        private Vector3 scaleBeforeCast;

        public string ContentType
        {
            get
            {
                return contentType;
            }
        }

        public FileOpUiEvents.SingleFileData FileData
        {
            get
            {
                return fileData;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A Texture2D made with new is not freed by the garbage collector, so the copy is
            // destroyed explicitly.
            if (null != shownCopy)
            {
                Destroy(shownCopy);
                shownCopy = null;
            }
            // Removing itself stops the stack from holding a destroyed window.
            VRMeeting.NORVATEC.UI.Panel.NORVATECUiObjStackData tempStack = SearchUiInWhichStack();
            if (null != tempStack)
            {
                tempStack.uiObjs.Remove(this);
            }
        }

        public virtual void SetupContent(FileOpUiEvents.SingleFileData inFileData, Texture inTexture)
        {
            fileData = inFileData;
            statusBar.StatusBarView.SetTitleText(inFileData.name);
            if (null != contentImage)
            {
                // A preview's texture goes with its file browser: the window shows a copy of its own.
                Texture2D tempPreview = inTexture as Texture2D;
                Texture2D tempCopy = null;
                if (null != tempPreview)
                {
                    // Same width, height and format as the preview, with a mip chain, so
                    // Graphics.CopyTexture can copy it. The copy lets the file browser release its
                    // own preview freely.
                    tempCopy = new Texture2D(tempPreview.width, tempPreview.height, tempPreview.format, true);
                    Graphics.CopyTexture(tempPreview, tempCopy);
                }
                // Any texture that is not a Texture2D is shown as given, without a copy.
                contentImage.texture = null != tempCopy ? tempCopy : inTexture;
                // The previous copy is destroyed only after the new texture is assigned, so
                // calling SetupContent a second time frees the first copy.
                if (null != shownCopy)
                {
                    Destroy(shownCopy);
                }
                shownCopy = tempCopy;
            }
        }

        public override void SetupStatusBar()
        {
            base.SetupStatusBar();
            string tempMyId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            User tempCoOwner = null;
            // The co-owner icon gets a user only when this client owns a published window that has
            // a co-owner; in every other case null is passed.
            if (null != myPublishedContentWindowData && myPublishedContentWindowData.ownerId == tempMyId &&
                !myPublishedContentWindowData.IsCoOwnerEmpty())
            {
                tempCoOwner = VRMeetingDataManager.instance.UsersData.GetOnlineUser(myPublishedContentWindowData.coOwnerIds);
                // A co-owner who is not online gets a placeholder User whose name is its id.
                if (null == tempCoOwner)
                {
                    tempCoOwner = new User();
                    tempCoOwner.Profile.Id = myPublishedContentWindowData.coOwnerIds;
                    tempCoOwner.Profile.Name = myPublishedContentWindowData.coOwnerIds;
                }
            }
            statusBar.ShowCoOwnerIcon(tempCoOwner);
        }

        #region Publish
        /// <summary>Publishes the window: the web service keeps it, then the room's members get it.</summary>
        public virtual void Publish()
        {
            Debug.Log("[NORVATECContentWindowBaseController][Publish] " + fileData.name);
            User tempMe = VRMeetingDataManager.instance.UsersData.Me;
            PublishedContentWindowData tempData = new PublishedContentWindowData();
            // The "N" format gives 32 hex digits with no hyphens.
            tempData.guid = Guid.NewGuid().ToString("N");
            tempData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempData.ownerId = tempMe.Profile.Id;
            tempData.ownerName = tempMe.Profile.Name;
            tempData.contentType = contentType;
            tempData.filename = fileData.name;
            tempData.underFolder = fileData.underFolder;
            tempData.isPublishedByRoomCreator = tempMe.IsHost;
            // The data is attached before RecordTransformAndUpdateToPublishedContentWindowData, so
            // the window's current transform goes into the request.
            SetupPublishedContentWindowData(tempData);
            RecordTransformAndUpdateToPublishedContentWindowData();
            // The blocker covers the request, and both callbacks clear it.
            SetBlockerActive(true);
            new VrMeetingWebServiceHelper().PublishContentWindowRequest(tempData, (string inStr) =>
            {
                SetBlockerActive(false);
                // The server's reply replaces the local data, so the room message carries the
                // stored version.
                SetupPublishedContentWindowData(JsonUtility.FromJson<PublishedContentWindowData>(inStr));
                IsPublished = true;
                statusBar.StatusBarView.OnPublishBtnClick();
                SetupStatusBar();
                VRMeetingMultiplayerManager.instance.SendNORVATECPublishContentWindowMessage(myPublishedContentWindowData);
            }, (string inErr) =>
            {
                Debug.LogError("[NORVATECContentWindowBaseController][Publish] " + inErr);
                SetBlockerActive(false);
                // On failure the data is cleared, so the window stays private.
                SetupPublishedContentWindowData(null);
            });
        }

        /// <summary>Takes the window back: the web service forgets it, the room's members close it, it is private again.</summary>
        public virtual void Unpublish()
        {
            Debug.Log("[NORVATECContentWindowBaseController][Unpublish] " + fileData.name);
            IsUnPublishing = true;
            new VrMeetingWebServiceHelper().UnpublishContentWindowRequest(myPublishedContentWindowData, (string inStr) =>
            {
                IsUnPublishing = false;
                // Uncasting happens while IsPublished is still true, so SendTransformToRoom sends
                // a transform message. After IsPublished = false it would call Publish again
                // instead.
                if (castScreenIndex >= 0)
                {
                    UncastFromBigScreen();
                }
                // The room is told with the guid before the data holding it is cleared.
                VRMeetingMultiplayerManager.instance.SendNORVATECUnpublishContentWindowMessage(myPublishedContentWindowData.guid);
                SetupPublishedContentWindowData(null);
                IsPublished = false;
                statusBar.StatusBarView.OnUnPublishBtnClick();
                statusBar.StatusBarView.SetOwnerToPrivate();
                statusBar.ShowCoOwnerIcon(null);
            }, (string inErr) =>
            {
                Debug.LogError("[NORVATECContentWindowBaseController][Unpublish] " + inErr);
                IsUnPublishing = false;
            });
        }

        /// <summary>The window as a room member published it (or changed it): its data, place and bar.</summary>
        public virtual void ApplyPublishedData(PublishedContentWindowData inData)
        {
            SetupPublishedContentWindowData(inData);
            IsPublished = true;
            UpdateTransformWithScale(
                new Vector3(inData.posX, inData.posY, inData.posZ),
                Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ),
                new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ));
            // A client listed as co-owner no longer waits for its control request.
            if (inData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                ShowWaitingRequestControlUi(false);
            }
            SetupStatusBar();
            SetEnableDrag(true);
        }

        /// <summary>Closes the window; its owner takes it back from the room first.</summary>
        public virtual void CloseWindow(bool inUnpublish)
        {
            if (inUnpublish && IsPublished && myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // The request and the room message go out without waiting for a reply, because the
                // window is destroyed right after. Windows owned by others are only closed
                // locally.
                new VrMeetingWebServiceHelper().UnpublishContentWindowRequest(myPublishedContentWindowData, null, null);
                VRMeetingMultiplayerManager.instance.SendNORVATECUnpublishContentWindowMessage(myPublishedContentWindowData.guid);
            }
            Destroy(gameObject);
        }
        #endregion

        #region Co-owner
        /// <summary>The window's co-owner (empty for none): the bar follows; the owner tells the room.</summary>
        public virtual void SetCoOwner(string inCoOwnerId)
        {
            // Needs myPublishedContentWindowData to be set, as it is on a published window.
            myPublishedContentWindowData.coOwnerIds = inCoOwnerId;
            SetupStatusBar();
            // Only the owner sends the change to the room; on other clients it stays local.
            if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                VRMeetingMultiplayerManager.instance.SendNORVATECPublishContentWindowMessage(myPublishedContentWindowData);
            }
        }

        public virtual void RemoveCoOwner()
        {
            // An empty id means no co-owner.
            SetCoOwner(string.Empty);
        }
        #endregion

        #region Big screen
        public bool IsCastingToBigScreen(int inScreenIndex)
        {
            return castScreenIndex == inScreenIndex;
        }

        /// <summary>Puts the window on a big screen (its place and size), published for the room.</summary>
        public virtual void CastToBigScreen(int inScreenIndex)
        {
            Transform tempSlot = VRMeetingNORVATECBigScreenManager.instance.GetBigScreenSlotTransform(inScreenIndex);
            Debug.Log("[NORVATECContentWindowBaseController][CastToBigScreen] screen : " + inScreenIndex);
            // A window that is already cast keeps the transform it had before its first cast. For
            // example, casting to screen 0 and then to screen 1 keeps the original transform.
            if (castScreenIndex < 0)
            {
                posBeforeCast = transform.position;
                rotBeforeCast = transform.rotation;
                scaleBeforeCast = transform.localScale;
            }
            castScreenIndex = inScreenIndex;
            // The slot's position, rotation and scale become the window's, so the slot's transform
            // sets where it sits and how large it is on the screen.
            UpdateTransformWithScale(tempSlot.position, tempSlot.rotation, tempSlot.localScale);
            statusBar.SetToCastToBigScreenMode();
            // The event carries the window's instance id and the screen index.
            EventBus.TriggerEvent(new NORVATECContentWindowShareToBigScreenEvent(gameObject.GetInstanceID(), inScreenIndex));
            SendTransformToRoom();
        }

        /// <summary>Takes the window off its big screen, back to where it was.</summary>
        public virtual void UncastFromBigScreen()
        {
            Debug.Log("[NORVATECContentWindowBaseController][UncastFromBigScreen] screen : " + castScreenIndex);
            castScreenIndex = -1;
            UpdateTransformWithScale(posBeforeCast, rotBeforeCast, scaleBeforeCast);
            statusBar.StatusBarView.ShowOpenScaleBtn(true);
            statusBar.StatusBarView.SwitchToOpenCastToScreenSubMenuBtn();
            SendTransformToRoom();
        }

        private void SendTransformToRoom()
        {
            RecordTransformAndUpdateToPublishedContentWindowData();
            // A private window is published instead: Publish records the transform and sends the
            // whole data, position included, once it succeeds.
            if (!IsPublished)
            {
                Publish();
                return;
            }
            VRMeetingMultiplayerManager.instance.SendNORVATECChangeContentWindowTransformMessage(
                myPublishedContentWindowData.guid, transform.position, transform.rotation, transform.localScale);
        }

        #endregion
    }
}
