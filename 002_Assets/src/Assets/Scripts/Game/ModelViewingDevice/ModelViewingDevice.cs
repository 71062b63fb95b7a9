/*
 * Implements ModelBroadcaster's save path for a shared model. StartSaveModelState stamps the
 * creation time and owner name, marks the model Saving and posts its state to the content-room
 * service. On success the reply's first stored model supplies the server id, a container-space
 * owner's own model is flagged as published by the room creator, a play message goes to all
 * network targets and the success delegate runs. On failure the model becomes SaveError and the
 * error delegate gets the reply.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        //for ModelBroadcaster
        internal partial class ModelBroadcaster
        {
            /// <summary>
            /// The callbacks are stored before the request; when no multiplayer manager exists, no
            /// request is sent, neither callback fires and the model stays in Saving.
            /// </summary>
            internal void StartSaveModelState(SaveSuccessDelegate onSaveSuccess , SaveErrorDelegate onSaveError)
            {
                sharedModel.metadata.createTimeStamp = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
                sharedModel.metadata.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                UnityEngine.Debug.Log("[ModelBroadcaster][StartSaveModelState] createTimeStamp "+ sharedModel.metadata.createTimeStamp.ToString());
                sharedModel.CurrentState = SharedModel.State.Saving;
                this.onSaveSuccess = onSaveSuccess;
                this.onSaveError = onSaveError;

                //update metadata
                if (null != VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance)
                {
                    // The state sent to the service carries my profile id as the owner together
                    // with the metadata fields and blobData; it is sent as JSON with the current
                    // file room's id and token.
                    VRMeeting.Multiplayer.VRMeeting3DModelState modelState = new VRMeeting.Multiplayer.VRMeeting3DModelState(VRMeetingDataManager.instance.UsersData.Me.Profile.Id, sharedModel.metadata.fileName, sharedModel.metadata.underFolder, sharedModel.metadata.objectName, sharedModel.metadata.isOriginalModel, blobData, sharedModel.metadata.modelInitPosition, sharedModel.metadata.lastWriteTimeStamp, sharedModel.metadata.isLocked, sharedModel.metadata.isAutoRotating, sharedModel.metadata.createTimeStamp, sharedModel.metadata.ownerName);
                    VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                    VRMeeting.Session.UpdateContentRoomData inData = new VRMeeting.Session.UpdateContentRoomData();
                    inData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                    inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    inData.data = modelState.ToJsonString();
                    UnityEngine.Debug.Log("[ModelBroadcaster][StartSaveModelState] call AddContentRoomMultipleModelDataRequest()");
                    webHelper.AddContentRoomMultipleModelDataRequest(inData, OnSaveSuccessForMultipleModel, OnSaveError);
                }
            }

            /// <summary>
            /// The state becomes Saved before the reply is parsed. The reply's data string is read
            /// as JSON, and its "models" list is expected to hold the inserted model first.
            /// </summary>
            void OnSaveSuccessForMultipleModel(string inData)
            {
                UnityEngine.Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel] inData=");
                //changed state
                sharedModel.CurrentState = SharedModel.State.Saved;
                VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent eventResult = JsonUtility.FromJson<VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent>(inData);
                JSONObject contentRoomJsonObj = new JSONObject(eventResult.data, -2, false, false);
                JSONObject modelsJsonObj = contentRoomJsonObj.GetField("models");
                JSONObject modelJsonObj = modelsJsonObj.list[0];
                VRMeeting.Session.UpdateOrRemoveContentRoomModelInput insertedModelData = JsonUtility.FromJson<VRMeeting.Session.UpdateOrRemoveContentRoomModelInput>(modelJsonObj.ToString());
                // The server-assigned id replaces the local one, and the room-creator event and
                // the success delegate below both use this new id.
                sharedModel.ID = insertedModelData.id;
                // Marking as room creator requires all of the following: the manager exists, the
                // room token belongs to a container organisation, this user owns the room, and the
                // model is mine.
                if (null == CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance)
                {
                    UnityEngine.Debug.LogError("[ModelBroadcaster][OnSaveSuccessForMultipleModel] VRMeetingAltatroForBusinessManager is null");
                }
                else if ((CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)) && 
                    (CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsSelfCurrentRoomOwner()))
                {
                    UnityEngine.Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel] It's container space, and self is space owner");
                    //check if model is mine
                    if (sharedModel.IsMine())
                    {
                        UnityEngine.Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel] Model is owned by self, make this model's isPublishedByRoomCreator to true");
                        var makeIsRoomCreatorEvent = new VRMeeting.Events.ModelInteraction.NORVATECMakeModelIsRoomCreatorEvent(this.sharedModel.ID, true);
                        CommonComponent.EventBus.TriggerEvent(makeIsRoomCreatorEvent);
                    }
                }

                // The broadcast state is rebuilt from the data the server stored, not from local
                // metadata.
                VRMeeting.Multiplayer.VRMeeting3DModelState modelState = new VRMeeting.Multiplayer.VRMeeting3DModelState();
                modelState.FromJson(insertedModelData.data);
                SendPlay3DModelMessage(modelState);
                if (null != onSaveSuccess)
                {
                    onSaveSuccess(sharedModel);
                }
            }

            void SendPlay3DModelMessage(VRMeeting.Multiplayer.VRMeeting3DModelState modelState)
            {
                string[] downloadFileLocations = null;
                string[] downloadFileUrls = null;
                if ((null != modelState.AssetBundleBlobInfo) && (null != modelState.AssetBundleBlobInfo.blobServiceURL))
                {
                    downloadFileLocations = new string[modelState.AssetBundleBlobInfo.blobServiceURL.Length];
                    downloadFileUrls = new string[modelState.AssetBundleBlobInfo.blobServiceURL.Length];
                    for (int i = 0; i < modelState.AssetBundleBlobInfo.blobServiceURL.Length; i++)
                    {
                        downloadFileLocations[i] = modelState.AssetBundleBlobInfo.blobServiceURL[i].location;
                        downloadFileUrls[i] = modelState.AssetBundleBlobInfo.blobServiceURL[i].url;
                    }
                }

                // The play message goes to every network target, and only when the multiplayer
                // manager exists.
                if (null != VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance)
                {
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(CommonComponent.NetworkTargets.ALL);
                }
            }

            /// <summary>
            /// Sets SaveError and passes the raw reply to the error delegate, if one was given.
            /// </summary>
            void OnSaveError(string inData)
            {
                UnityEngine.Debug.LogError("[ModelBroadcaster][OnSaveError] save model error");
                sharedModel.CurrentState = SharedModel.State.SaveError;
                if (null != onSaveError)
                {
                    onSaveError(inData, sharedModel);
                }
            }
        }//end of ModelBroadcaster class
    } //end of ModelViewingDevice
}//end of VRMeeting.Menu namespace
