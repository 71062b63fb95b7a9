using System;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Session;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The meeting room's messages. The shared 3D models: a Play3DModel or AskToRefresh3DModelData message makes each
    /// receiver read the room's model records from the web service and raise a VRMeetingMultiplayerPlay3DModelEvent for each.
    /// </summary>
    public class VRMeetingMultiplayerManager : MonoBehaviour
    {
        public static VRMeetingMultiplayerManager instance;

        public enum MessageCode : byte
        {
            Play3DModel = 101,
            AskToRefresh3DModelData
        }

        [Serializable]
        private class ContentRoomModels
        {
            public UpdateContentRoomDataCoOwnerIds[] models;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void SendPlay3DModelMessage(NetworkTargets targets)
        {
            Send(MessageCode.Play3DModel, targets, false);
        }

        public void SendAskToRefresh3DModelDataMessage()
        {
            Send(MessageCode.AskToRefresh3DModelData, NetworkTargets.OTHERS, false);
        }

        /// <summary>Sends the message to the room; until the room is here, only a message to ALL arrives, at the sender.</summary>
        private void Send(MessageCode code, NetworkTargets targets, bool immediately, params object[] content)
        {
            Debug.Log("[VRMeetingMultiplayerManager][Send] " + code + " to " + targets + (immediately ? " (immediately)" : string.Empty));
            if (targets == NetworkTargets.ALL)
            {
                OnMessage(code, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }
        }

        private void OnMessage(MessageCode code, string senderId)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnMessage] " + code + " from " + senderId);
            switch (code)
            {
                case MessageCode.Play3DModel:
                case MessageCode.AskToRefresh3DModelData:
                    Request3DModels();
                    break;
            }
        }

        /// <summary>Reads the room's model records and raises the play event of each.</summary>
        private void Request3DModels()
        {
            RetrieveContentRoomData input = new RetrieveContentRoomData();
            input.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            input.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            new VrMeetingWebServiceHelper().GetContentRoomDataRequest(input, OnContentRoomData,
                (string err) => Debug.LogError("[VRMeetingMultiplayerManager][Request3DModels] " + err));
        }

        private void OnContentRoomData(string inData)
        {
            RequestRoomDataEvent roomData = JsonUtility.FromJson<RequestRoomDataEvent>(inData);
            ContentRoomModels contentRoom = JsonUtility.FromJson<ContentRoomModels>(roomData.data);
            foreach (UpdateContentRoomDataCoOwnerIds model in contentRoom.models ?? new UpdateContentRoomDataCoOwnerIds[0])
            {
                VRMeeting3DModelState state = new VRMeeting3DModelState();
                state.FromJson(model.data);
                Events.UI.FileOpUiEvents.FileBlobInfoData blob = state.AssetBundleBlobInfo;
                Events.UI.FileOpUiEvents.BlobServiceUrlData[] blobUrls = blob?.blobServiceURL ?? new Events.UI.FileOpUiEvents.BlobServiceUrlData[0];
                EventBus.TriggerEvent(new VRMeetingMultiplayerPlay3DModelEvent(state.ownerId, state.fileName, state.underFolder, state.objectName, state.isOriginalModel,
                    model.coOwnerIds, false, state.modelInitPosition, Quaternion.identity, Vector3.one, blobUrls.Select(b => b.location).ToArray(), blobUrls.Select(b => b.url).ToArray(),
                    blob?.cdnServiceURL, blob?.polygonService?.fileUrl, true, state.isLocked, state.isAutoRotating, state.createTimeStamp, state.ownerName,
                    state.lastWriteTimeStamp, model.id));
            }
        }
    }
}
