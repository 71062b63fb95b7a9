/*
 * Declares the callback signatures ModelViewingDevice uses for saving, downloading and loading
 * shared models, each carrying the SharedModel involved, along with members of the nested
 * SharedModel class. SharedModel.State names the stages a model can pass through, from saving or
 * downloading to loading, use and closing. SetInitScale keeps the initial scale in the model's
 * metadata and passes it on to the live ModelControl when one exists. UpdateRequesterDataToServer
 * writes the model's co-owner list and state to the room through the web service, then sends the
 * multiplayer ask-to-refresh message and reports back through optional callbacks.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Avatar;
using VRMeeting.Gizmo3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VRMeeting.Menu;
using VRMeeting.Events.UI;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Gizmo3D;
using AvatarSDK.MetaPerson.Loader;
using VRMeeting.FbxLoader;
using VRMeeting.Thumbnail;

namespace VRMeeting.Menu {
    public partial class ModelViewingDevice : MonoBehaviour {

        /// <summary>
        /// Download callbacks get the raw bytes and landing path on success, or a message and a
        /// retry flag on failure.
        /// </summary>
        internal delegate void DownloadErrorDelegate(string msg, bool askRetryDownload, SharedModel sharedModel);
        internal delegate void DownloadSuccessDelegate(byte[] inData, string inLandingPath, SharedModel sharedModel);
        /// <summary>
        /// Load errors pass a string key rather than a message; load success hands over the raw
        /// loaded GameObject.
        /// </summary>
        internal delegate void LoadErrorDelegate(string stringKey, SharedModel sharedModel);
        internal delegate void LoadSuccessDelegate(GameObject rawModel, SharedModel sharedModel);
        internal delegate void SaveErrorDelegate(string msg, SharedModel sharedModel);
        internal delegate void SaveSuccessDelegate(SharedModel sharedModel);


        internal partial class SharedModel {
            /// <summary>
            /// Covers save, download (with user confirmation, retry and cancel), load (with
            /// confirmation and abort), clone, use and closing; the order of the members alone does
            /// not define which transitions happen.
            /// </summary>
            internal enum State {
                None,
                WaitForSave,
                Saving,
                Saved,
                SaveError,
                WaitForDownload,
                WaitForUserConfirmDownload,
                Downloading,
                Downloaded,
                DownloadError,
                WaitForNotifyDownloadError,
                WaitForUserConfirmRetryDownload,
                WaitForRetryDownload,
                CancelDownload,
                WaitForLoad,
                Loading,
                Loaded,
                LoadError,
                WaitForUserConfirmLoad,
                AbortLoad,
                WaitForClone,
                Using,
                Closing,
                Closed
            }

            private class ModelControlStatus {
                public bool isHideGizmo;
                public bool isUseWorldSpace;
                public bool isSpanToGrid;
                public UnityEngine.Vector3 position;
                public UnityEngine.Quaternion rotation;
                public UnityEngine.Vector3 scale;

                public ModelControlStatus() { }
            }

            public void SetInitScale(Vector3 inScale) {
                // Metadata is written first, so the value is kept even when no ModelControl exists
                // yet.
                metadata.modelInitScale = inScale;
               
                ModelControl modelControl = ModelControlRef; 
                if(null != modelControl) {
                    modelControl.SetInitScale(inScale);
                }
            }

            public void UpdateRequesterDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb) {
                Debug.Log($"[Request3DModelControlHandler][UpdateRequesterDataToServer][Enter]");

                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();

                // The request is addressed by the current file room's id and token plus this
                // model's ID, and it carries the metadata's co-owner ids.
                VRMeeting.Session.UpdateContentRoomDataCoOwnerIds updateRoomFile3DModel = new VRMeeting.Session.UpdateContentRoomDataCoOwnerIds();
                updateRoomFile3DModel.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                updateRoomFile3DModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                updateRoomFile3DModel.id = ID;
                updateRoomFile3DModel.coOwnerIds = metadata.modelCoOwnerData.coOwnerIds;

                // The model state is rebuilt from metadata, with the local user's profile id as
                // its first argument and null in its sixth slot, then serialized into the
                // request's data string.
                VRMeeting.Multiplayer.VRMeeting3DModelState vrModelState =
                new VRMeeting.Multiplayer.VRMeeting3DModelState(
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                    metadata.fileName,
                    metadata.underFolder,
                    metadata.objectName,
                    metadata.isOriginalModel,
                    null,
                    metadata.modelInitPosition,
                    metadata.lastWriteTimeStamp,
                    metadata.isLocked,
                    metadata.isAutoRotating,
                    metadata.createTimeStamp,
                    metadata.ownerName
                );
                updateRoomFile3DModel.data = vrModelState.ToJsonString();

                webServiceHelper.UpdateContentRoomMultipleModelDataRequest(updateRoomFile3DModel, (string inStr) =>
                {
                    Debug.Log($"[Request3DModelControlHandler][UpdateRequesterDataToServer] UpdateContentWindowDataRequest complete");

                    // Other clients are asked to refresh only after the server reports success;
                    // the caller's callback then receives the response string.
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendAskToRefresh3DModelDataMessage();

                    // Both callbacks are optional, and null ones are skipped.
                    if (null != inCb)
                        inCb(inStr);

                }, (string inErr) =>
                {
                    Debug.LogError($"[Request3DModelControlHandler][UpdateRequesterDataToServer] inErr : {inErr}");

                    if (null != inErrCb)
                        inErrCb(inErr);
                }
                );

                // The outcome reaches the caller only through the callbacks; this method returns
                // nothing.
                Debug.Log($"[Request3DModelControlHandler][UpdateRequesterDataToServer][Leave]");
            }
        }
    }
}
