/*
 * Links the meeting to a Photon room. JoinRoom sets the Photon user id and nickname from the
 * signed-in profile before joining, and the Photon callbacks keep the online users, the presenter
 * and caption availability up to date. Most Send calls first store the shared content under a room
 * property through SaveState, so later joiners can read it, then raise a reliable Photon event
 * with the MessageCode as its code and the arguments as its payload. OnEvent turns incoming codes
 * into EventBus events that carry the sender's user id. The single static instance is set in Awake
 * and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.Note;
using VRMeeting.Events.RoomControl;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.SpectatorCamera;
using VRMeeting.Events.UI;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The meeting room over Photon: joins the room, keeps the room's shared state in its properties and sends the
    /// room messages (an event code each, the content an object array); what arrives from others is raised on the EventBus.
    /// The shared 3D models: a Play3DModel or AskToRefresh3DModelData message makes each receiver read the room's model
    /// records from the web service and raise a VRMeetingMultiplayerPlay3DModelEvent for each, and so does entering the room;
    /// an UnShare3DModel message (a model's record id) takes the receiver's copy of that model off.
    /// Entering and leaving the room starts and ends the live captions; each player's caption state is shared through
    /// the player properties, and a transcription started by another through the room's StartTranscribe* properties.
    /// </summary>
    public class VRMeetingMultiplayerManager : MonoBehaviourPunCallbacks, IOnEventCallback
    {
        /// <summary>
        /// Cleared in OnDestroy only while it still points at this object, so destroying an older
        /// manager leaves a newer one's reference in place.
        /// </summary>
        public static VRMeetingMultiplayerManager instance;

        /// <summary>
        /// These values are the byte event codes other clients expect. SharePdf is 1 and each
        /// following member adds one, so ClosePpt is 7. The 3D-model codes restart at 101, which
        /// makes UnShare3DModel 103. Reordering the members changes the codes on the wire.
        /// </summary>
        public enum MessageCode : byte
        {
            SharePdf = 1,
            UnSharePdf,
            ScaledViewerChange,
            SharePptHls,
            ChangePptPageHls,
            UnSharePptHls,
            ClosePpt,
            PlayMovieFileRtsp,
            PlayMovieFileHls,
            ReplayMovieFileHls,
            CloseMovie,
            CloseMovieHls,
            PlayPicFile,
            ClosePic,
            PublicNote,
            ShowSpectatorCamera,
            HideSpectatorCamera,
            AskToRefreshHostControlData,
            AssignCoHost,
            UnAssignCoHost,
            StandingHeightUpdate,
            NORVATECPublishContentWindow,
            NORVATECUnpublishContentWindow,
            NORVATECChangeContentWindowScale,
            NORVATECChangeContentWindowTransform,
            NORVATECRequestControlContentWindow,
            NORVATECUnrequestControlContentWindow,
            NORVATECRejectRequestControlContentWindow,
            Play3DModel = 101,
            AskToRefresh3DModelData,
            UnShare3DModel
        }

        // Room properties: the presenter and the big screen, and what each kind of content shares now.
        public const string PresenterKey = "presenter";
        /// <summary>
        /// Stored as an int. Clearing the presenter writes BigScreenState.Idle cast to int.
        /// </summary>
        public const string BigScreenStateKey = "bigScreenState";
        /// <summary>
        /// Each of the four content keys holds the object array of the last share or page message
        /// for that kind, and a close message sets it to null.
        /// </summary>
        public const string PdfStateKey = "pdf";
        public const string PptStateKey = "ppt";
        public const string MovieStateKey = "movie";
        public const string PicStateKey = "pic";

        // Player properties: the player's caption language, whether their captions are on, and whether captions or
        // transcription are available to them.
        public const string CaptionLanguageKey = "captionLanguage";
        /// <summary>
        /// GetLocalPlayerInfo writes an int language code under the first key and bools under this
        /// key and the next.
        /// </summary>
        public const string CaptionStartedKey = "isCaptionStarted";
        public const string CaptionOrMeetingAvailableKey = "isCaptionOrMeetingAvailable";
        // Player properties: whether the player entered the room as a guest.
        public const string IsGuestKey = "isGuest";

        /// <summary>
        /// The last presenter id read from the room, empty when there is none.
        /// OnRoomPropertiesUpdate compares against it to tell a clear by another user from the
        /// local user's own clear.
        /// </summary>
        private string currentPresenterId = string.Empty;

        /// <summary>
        /// Matches the web service's room-data string. It wraps the models in a class because
        /// JsonUtility can't read a top-level array.
        /// </summary>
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

        /// <summary>Joins (or opens) the meeting room as the signed-in user.</summary>
        public void JoinRoom(string roomId)
        {
            Debug.Log("[VRMeetingMultiplayerManager][JoinRoom] " + roomId);
            // Set before joining, so other clients see the profile id and name as this player's
            // UserId and NickName, which the player callbacks read back.
            PhotonNetwork.NetworkingClient.UserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            PhotonNetwork.NickName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            // Creates the room if it doesn't exist yet. The result arrives later through
            // OnJoinedRoom.
            PhotonNetwork.JoinOrCreateRoom(roomId);
        }

        public void LeaveRoom()
        {
            // Passing false leaves for good instead of staying as an inactive player who could
            // rejoin.
            PhotonNetwork.LeaveRoom(false);
        }

        public int GetPlayerNumber()
        {
            // Returns 0 outside a room.
            return PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.PlayerCount : 0;
        }

        #region Room callbacks
        public override void OnJoinedRoom()
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnJoinedRoom] players: " + GetPlayerNumber());
            object presenter;
            // A missing key leaves presenter null, which becomes an empty id on the next line.
            PhotonNetwork.CurrentRoom.CustomProperties.TryGetValue(PresenterKey, out presenter);
            currentPresenterId = presenter as string ?? string.Empty;
            foreach (global::Photon.Realtime.Player player in PhotonNetwork.CurrentRoom.Players.Values)
            {
                // Everyone already in the room except the local user goes on the online list.
                if (player.UserId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    AddOnlineUser(player);
                }
            }
            // Loads the models already shared in the room, the same way a Play3DModel message
            // does.
            Request3DModels();
            EventBus.TriggerEvent(new PlayerJoinedRoomEvent(false));
            // Captions are initialised and then joined. OnLeftRoom leaves them and then
            // deinitialises them, in the reverse order.
            CaptionManager.instance.InitByAltatro();
            CaptionManager.instance.JoinRoomByAltatro();
        }

        public override void OnLeftRoom()
        {
            EventBus.TriggerEvent(new PlayerLeftRoomEvent());
            CaptionManager.instance.LeaveRoomByAltatro();
            CaptionManager.instance.DeinitByAltatro();
        }

        /// <summary>The local player as the room shares it: the user, the voice chat's mute, whether a guest, and the caption state.</summary>
        public PlayerInfo GetLocalPlayerInfo()
        {
            PlayerInfo info = new PlayerInfo
            {
                playerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                playerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name,
                isMute = VRMeetingVoiceChatManager.instance.IsLocalPlayerMute()
            };
            info.properties[IsGuestKey] = VRMeetingDataManager.instance.UsersData.Me.IsGuest;
            // The caption language is stored as the int value of its code, and receivers read it
            // back as an int.
            info.properties[CaptionLanguageKey] = (int)CaptionUtils.GetCaptionLanguageCode();
            info.properties[CaptionStartedKey] = CaptionManager.instance.IsCaptionUiOpened();
            // True when either captions or meetings are available. Other clients react to this
            // value in OnPlayerPropertiesUpdate.
            info.properties[CaptionOrMeetingAvailableKey] = CaptionManager.instance.IsCaptionAvailable() || CaptionManager.instance.IsMeetingAvailable();
            return info;
        }

        public override void OnPlayerPropertiesUpdate(global::Photon.Realtime.Player targetPlayer, Hashtable changedProps)
        {
            // Only another player's change to the availability key raises an event. Local changes
            // and other keys are ignored.
            if (!targetPlayer.IsLocal && changedProps.TryGetValue(CaptionOrMeetingAvailableKey, out object available))
            {
                // The value is cast straight to bool, matching what GetLocalPlayerInfo writes.
                EventBus.TriggerEvent(new OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent(targetPlayer.UserId, (bool)available));
            }
        }

        public Dictionary<string, object> GetRoomProperties()
        {
            // Photon's keys are cast to string. Outside a room the result is a new empty
            // dictionary.
            return PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.CustomProperties.ToDictionary(p => (string)p.Key, p => p.Value) : new Dictionary<string, object>();
        }

        public void SetRoomProperties(Dictionary<string, object> properties)
        {
            // Outside a room the call does nothing and reports nothing.
            if (PhotonNetwork.InRoom)
            {
                Hashtable props = new Hashtable();
                foreach (KeyValuePair<string, object> property in properties)
                {
                    props[property.Key] = property.Value;
                }
                // Only the keys given here change, and the room's other properties stay as they
                // are.
                PhotonNetwork.CurrentRoom.SetCustomProperties(props);
            }
        }

        public override void OnPlayerEnteredRoom(global::Photon.Realtime.Player newPlayer)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerEnteredRoom] " + newPlayer.UserId);
            // The newcomer is on the online list before listeners hear of the join.
            AddOnlineUser(newPlayer);
            EventBus.TriggerEvent(new OtherPlayerJoinedRoomEvent());
        }

        public override void OnPlayerLeftRoom(global::Photon.Realtime.Player otherPlayer)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnPlayerLeftRoom] " + otherPlayer.UserId);
            // Listeners get a minimal user carrying only the id and nickname, built from the
            // Photon player because the user is removed from the online list first.
            User user = new User();
            user.Profile.Id = otherPlayer.UserId;
            user.Profile.Name = otherPlayer.NickName;
            VRMeetingDataManager.instance.UsersData.RemoveOnlineUser(otherPlayer.UserId);
            EventBus.TriggerEvent(new OtherPlayerLeftRoomEvent(user));
        }

        /// <summary>A member of the room is a user online with the signed-in one.</summary>
        private static void AddOnlineUser(global::Photon.Realtime.Player player)
        {
            User user = new User();
            user.Profile.Id = player.UserId;
            user.Profile.Name = player.NickName;
            VRMeetingDataManager.instance.UsersData.SetOnlineUser(user);
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            // A transcription start arrives as three keys. Once the user id key is present, the
            // name and timestamp are read by indexer and cast to string and long, so they are
            // expected in the same update.
            if (propertiesThatChanged.TryGetValue("StartTranscribeUserId", out object transcribeUserId))
            {
                EventBus.TriggerEvent(new TranscribeStateUpdateEvent((string)transcribeUserId, (string)propertiesThatChanged["StartTranscribeUserName"],
                    (long)propertiesThatChanged["StartTranscribeTimestamp"]));
            }
            object presenter;
            // Updates that don't touch the presenter key end here.
            if (!propertiesThatChanged.TryGetValue(PresenterKey, out presenter))
            {
                return;
            }
            string presenterId = presenter as string ?? string.Empty;
            string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            string previousPresenterId = currentPresenterId;
            currentPresenterId = presenterId;
            // Example with the local user A: B set as presenter raises PresenterSetByOther(B), and
            // a clear after B raises PresenterClearByOther. A set, or a clear after A, raises
            // nothing.
            if (presenterId != string.Empty && presenterId != myId)
            {
                EventBus.TriggerEvent(new PresenterSetByOtherEvent(presenterId));
            }
            else if (presenterId == string.Empty && previousPresenterId != string.Empty && previousPresenterId != myId)
            {
                EventBus.TriggerEvent(new PresenterClearByOtherEvent());
            }
        }

        public void OnEvent(EventData photonEvent)
        {
            // The Photon sender is an actor number. It becomes a user id only while in a room and
            // when the actor is found, otherwise the id is empty.
            global::Photon.Realtime.Player sender = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.GetPlayer(photonEvent.Sender) : null;
            string senderId = sender != null ? sender.UserId : string.Empty;
            // An empty sender id also counts as coming from another player.
            bool fromOther = senderId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            Debug.Log("[VRMeetingMultiplayerManager][OnEvent] " + (MessageCode)photonEvent.Code + " from " + senderId);
            // Codes without a case here are only logged.
            switch ((MessageCode)photonEvent.Code)
            {
                case MessageCode.SharePdf:
                case MessageCode.SharePptHls:
                case MessageCode.PlayMovieFileRtsp:
                case MessageCode.PlayMovieFileHls:
                case MessageCode.PlayPicFile:
                    // Another player's new share raises FileShareOverwritten. The shared content
                    // itself isn't read in this method.
                    if (fromOther)
                    {
                        EventBus.TriggerEvent(new FileShareOverwrittenEvent());
                    }
                    break;
                case MessageCode.ClosePpt:
                    EventBus.TriggerEvent(new VRMeetingMultiplayerClosePptEvent(senderId));
                    break;
                case MessageCode.CloseMovie:
                case MessageCode.CloseMovieHls:
                    EventBus.TriggerEvent(new VRMeetingMultiplayerCloseMovEvent(senderId));
                    break;
                case MessageCode.ClosePic:
                    EventBus.TriggerEvent(new VRMeetingMultiplayerClosePicEvent(senderId));
                    break;
                case MessageCode.PublicNote:
                    EventBus.TriggerEvent(new VRMeetingMultiplayerPublicNoteEvent(senderId));
                    break;
                case MessageCode.ShowSpectatorCamera:
                    // The payload holds the position first and the rotation second, as
                    // SendShowSpectatorCameraMessage sends them.
                    object[] pose = (object[])photonEvent.CustomData;
                    EventBus.TriggerEvent(new OtherPlayerShowSpectatorCameraEvent(senderId, (Vector3)pose[0], (Quaternion)pose[1]));
                    break;
                case MessageCode.HideSpectatorCamera:
                    EventBus.TriggerEvent(new OtherPlayerHideSpectatorCameraEvent(senderId));
                    break;
                case MessageCode.NORVATECPublishContentWindow:
                case MessageCode.NORVATECUnpublishContentWindow:
                case MessageCode.NORVATECChangeContentWindowScale:
                case MessageCode.NORVATECChangeContentWindowTransform:
                case MessageCode.NORVATECRequestControlContentWindow:
                case MessageCode.NORVATECUnrequestControlContentWindow:
                case MessageCode.NORVATECRejectRequestControlContentWindow:
                    // All seven content-window codes pass the code, the sender and the raw payload
                    // on in one event. Its handler reads the fields in the order the matching Send
                    // method wrote them.
                    EventBus.TriggerEvent(new VRMeetingMultiplayerNORVATECContentWindowEvent((MessageCode)photonEvent.Code, senderId, (object[])photonEvent.CustomData));
                    break;
                case MessageCode.Play3DModel:
                case MessageCode.AskToRefresh3DModelData:
                    // Both codes lead to the same re-read of the room's models.
                    OnMessage((MessageCode)photonEvent.Code, senderId);
                    break;
                case MessageCode.UnShare3DModel:
                    // The payload's first item is the model's record id, an int.
                    EventBus.TriggerEvent(new VRMeetingMultiplayerUnShare3DModelEvent((int)((object[])photonEvent.CustomData)[0]));
                    break;
                case MessageCode.AskToRefreshHostControlData:
                    EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
                    break;
                case MessageCode.AssignCoHost:
                    object[] coHost = (object[])photonEvent.CustomData;
                    // The payload holds the member's user id first and the host code second.
                    EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeAssignedCoHostEvent((string)coHost[0], (string)coHost[1]));
                    break;
                case MessageCode.UnAssignCoHost:
                    EventBus.TriggerEvent(new VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent((string)((object[])photonEvent.CustomData)[0]));
                    break;
            }
        }
        #endregion

        #region Presenter and big screen
        /// <summary>Sets the big screen's state and owner in the room.</summary>
        public void SaveBigScreenData(int state, string presenterId, CallbackDefs.VoidDelegate onComplete, CallbackDefs.StringDelegate onError)
        {
            // Outside a room the error callback gets a message and nothing is set.
            if (!PhotonNetwork.InRoom)
            {
                onError?.Invoke("not in a room");
                return;
            }
            Hashtable props = new Hashtable();
            props[BigScreenStateKey] = state;
            props[PresenterKey] = presenterId;
            PhotonNetwork.CurrentRoom.SetCustomProperties(props);
            // onComplete runs once the change is requested, not when the room confirms it.
            onComplete?.Invoke();
        }

        /// <summary>Keeps the presenter (an empty id clears it) in the room and at the web service.</summary>
        public void SaveCurrentPresenterState(string presenterId, string fileName, bool immediately, CallbackDefs.VoidDelegate onComplete = null, CallbackDefs.StringDelegate onError = null)
        {
            Debug.Log("[VRMeetingMultiplayerManager][SaveCurrentPresenterState] presenter: " + presenterId + ", file: " + fileName + ", immediately: " + immediately);
            if (PhotonNetwork.InRoom)
            {
                Hashtable props = new Hashtable();
                props[PresenterKey] = presenterId;
                // Clearing the presenter also sets the big screen to idle in the same update.
                if (presenterId == string.Empty)
                {
                    props[BigScreenStateKey] = (int)BigScreenState.Idle;
                }
                PhotonNetwork.CurrentRoom.SetCustomProperties(props);
            }
            // The web service request goes out even outside a room. It carries MyPresenterInput,
            // the local user and the current file room, and presenterId only chooses between set
            // and clear.
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            if (presenterId == string.Empty)
            {
                helper.ClearPresenterRequest(MyPresenterInput(), onComplete, onError);
            }
            else
            {
                helper.SetPresenterRequest(MyPresenterInput(), onComplete, onError);
            }
        }

        /// <summary>
        /// Builds the input for both presenter requests from the current file room's token and the
        /// local user's id.
        /// </summary>
        internal static Data.PresenterInputData MyPresenterInput()
        {
            return new Data.PresenterInputData
            {
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token,
                Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id
            };
        }
        #endregion

        #region Sharing messages
        public void SendSharePdfMessage(string filename, string underFolder, int pageIndex, float moveX, float moveY, float scale, string blobUrl)
        {
            // The array order is the payload order, and it is the same array that is saved for
            // later joiners. Index 0 is the file name, 2 the page, and 3–5 the move and scale.
            object[] content = { filename, underFolder, pageIndex, moveX, moveY, scale, blobUrl };
            SaveState(PdfStateKey, content);
            Send(MessageCode.SharePdf, NetworkTargets.OTHERS, false, content);
        }

        public void SendUnSharePdfMessage()
        {
            SaveState(PdfStateKey, null);
            Send(MessageCode.UnSharePdf, NetworkTargets.OTHERS, false);
        }

        public void SendScaledViewerChangeMessage(float moveX, float moveY, float scale)
        {
            // Not saved, so a later joiner reads only the position stored with the last share.
            Send(MessageCode.ScaledViewerChange, NetworkTargets.OTHERS, false, moveX, moveY, scale);
        }

        public void SendSharePptHlsMessage(string filename, string underFolder, int pageIndex, string hlsUrl)
        {
            object[] content = { filename, underFolder, pageIndex, hlsUrl };
            SaveState(PptStateKey, content);
            Send(MessageCode.SharePptHls, NetworkTargets.OTHERS, false, content);
        }

        public void SendChangePptPageHlsMessage(string filename, string underFolder, int pageIndex, string hlsUrl)
        {
            object[] content = { filename, underFolder, pageIndex, hlsUrl };
            // A page change replaces the saved state with the new page, so a joiner opens on the
            // current page.
            SaveState(PptStateKey, content);
            Send(MessageCode.ChangePptPageHls, NetworkTargets.OTHERS, false, content);
        }

        /// <summary>
        /// The caller chooses the receivers, and only ALL sends the message back to the sender too.
        /// </summary>
        public void SendUnSharePptHlsMessage(NetworkTargets targets)
        {
            SaveState(PptStateKey, null);
            Send(MessageCode.UnSharePptHls, targets, false);
        }

        public void SendClosePptMessage(string filename, NetworkTargets targets, bool immediately)
        {
            SaveState(PptStateKey, null);
            Send(MessageCode.ClosePpt, targets, immediately, filename);
        }

        /// <summary>
        /// Only removes the saved state, and no message goes out.
        /// </summary>
        public void CleanCurrentPresentationState(bool immediately)
        {
            SaveState(PptStateKey, null);
        }

        public void SendPlayMovieFileRtspMessage(string filename, string underFolder, string rtspUrl)
        {
            object[] content = { filename, underFolder, rtspUrl };
            SaveState(MovieStateKey, content);
            Send(MessageCode.PlayMovieFileRtsp, NetworkTargets.OTHERS, false, content);
        }

        public void SendPlayMovieFileHlsMessage(string filename, string underFolder, string hlsFilePath, string hlsUrl)
        {
            object[] content = { filename, underFolder, hlsFilePath, hlsUrl };
            SaveState(MovieStateKey, content);
            Send(MessageCode.PlayMovieFileHls, NetworkTargets.OTHERS, false, content);
        }

        public void SendReplayMovieFileHlsMessage()
        {
            // A replay carries no payload and leaves the saved movie state as it is.
            Send(MessageCode.ReplayMovieFileHls, NetworkTargets.OTHERS, false);
        }

        public void SendCloseMovieMessage(string filename, NetworkTargets targets, bool immediately)
        {
            SaveState(MovieStateKey, null);
            Send(MessageCode.CloseMovie, targets, immediately, filename);
        }

        public void SendCloseMovieHlsMessage(string filename, string underFolder, NetworkTargets targets, bool immediately)
        {
            SaveState(MovieStateKey, null);
            Send(MessageCode.CloseMovieHls, targets, immediately, filename, underFolder);
        }

        public void CleanCurrentMovieFileRtspState(bool immediately)
        {
            SaveState(MovieStateKey, null);
        }

        public void CleanCurrentMovieFileHlsState(bool immediately)
        {
            SaveState(MovieStateKey, null);
        }

        public void SendPlayPicFileMessage(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData blobInfoData)
        {
            // A null blob sends an empty string in place of the url.
            object[] content = { filename, underFolder, blobInfoData != null ? blobInfoData.cdnServiceURL : string.Empty };
            SaveState(PicStateKey, content);
            Send(MessageCode.PlayPicFile, NetworkTargets.OTHERS, false, content);
        }

        public void SendClosePicMessage(string filename, string underFolder, NetworkTargets targets, bool immediately)
        {
            SaveState(PicStateKey, null);
            Send(MessageCode.ClosePic, targets, immediately, filename, underFolder);
        }

        public void CleanCurrentPicFileState(bool immediately)
        {
            SaveState(PicStateKey, null);
        }

        /// <summary>Tells the others that the public notes changed.</summary>
        public void SendPublicNoteMessage()
        {
            Send(MessageCode.PublicNote, NetworkTargets.OTHERS, false);
        }

        /// <summary>Shows the others where my spectator camera is.</summary>
        public void SendShowSpectatorCameraMessage(Transform cameraTransform)
        {
            // The position and rotation go as two payload items, in the order the receiver reads
            // them.
            Send(MessageCode.ShowSpectatorCamera, NetworkTargets.OTHERS, false, cameraTransform.position, cameraTransform.rotation);
        }

        public void SendHideSpectatorCameraMessage()
        {
            Send(MessageCode.HideSpectatorCamera, NetworkTargets.OTHERS, false);
        }

        public void SendPlay3DModelMessage(NetworkTargets targets)
        {
            // With ALL the sender also receives the message and re-reads the models itself.
            Send(MessageCode.Play3DModel, targets, false);
        }

        public void SendAskToRefresh3DModelDataMessage()
        {
            Send(MessageCode.AskToRefresh3DModelData, NetworkTargets.OTHERS, false);
        }

        /// <summary>Tells the others that a model (its record id) is taken off the room.</summary>
        public void SendUnShare3DModelMessage(int id, bool immediately)
        {
            // Needs the record id that OnContentRoomData passes into each play event.
            Send(MessageCode.UnShare3DModel, NetworkTargets.OTHERS, immediately, id);
        }

        /// <summary>Tells the others that a host changed the locks: each reads the members' locks again.</summary>
        public void SendAskToRefreshHostControlDataMessage()
        {
            Send(MessageCode.AskToRefreshHostControlData, NetworkTargets.OTHERS, false);
        }

        /// <summary>Makes a member a co-host, handing on the room's host code.</summary>
        public void SendAssignCoHostMessage(string userId, string hostCode)
        {
            Send(MessageCode.AssignCoHost, NetworkTargets.OTHERS, false, userId, hostCode);
        }

        public void SendUnAssignCoHostMessage(string userId)
        {
            Send(MessageCode.UnAssignCoHost, NetworkTargets.OTHERS, false, userId);
        }

        /// <summary>Tells the others my calibrated headset heights (m), standing and sitting.</summary>
        public void SendStandingHeightUpdateMessage(float standPoseHmdHeight, float sitPoseHmdHeight)
        {
            // The two heights go as floats in this order, standing first.
            Send(MessageCode.StandingHeightUpdate, NetworkTargets.OTHERS, false, standPoseHmdHeight, sitPoseHmdHeight);
        }

        /// <summary>Keeps what is shared now in the room (null removes it) for whoever joins later.</summary>
        private void SaveState(string key, object[] content)
        {
            // Outside a room nothing is saved.
            if (PhotonNetwork.InRoom)
            {
                Hashtable props = new Hashtable();
                props[key] = content;
                PhotonNetwork.CurrentRoom.SetCustomProperties(props);
            }
        }

        /// <summary>Raises the message in the room; a message to ALL comes back to the sender too.</summary>
        private void Send(MessageCode code, NetworkTargets targets, bool immediately, params object[] content)
        {
            Debug.Log("[VRMeetingMultiplayerManager][Send] " + code + " to " + targets + (immediately ? " (immediately)" : string.Empty));
            // Every target other than ALL goes to the other players only.
            RaiseEventOptions options = new RaiseEventOptions { Receivers = targets == NetworkTargets.ALL ? ReceiverGroup.All : ReceiverGroup.Others };
            // Every message is sent reliably. A false return is only logged, and the caller isn't
            // told.
            if (!PhotonNetwork.RaiseEvent((byte)code, content, options, SendOptions.SendReliable))
            {
                Debug.LogError("[VRMeetingMultiplayerManager][Send] not in a room, " + code + " not sent");
            }
        }
        #endregion

        #region Content windows
        /// <summary>A content window published (or changed) by its owner: its data as JSON.</summary>
        public void SendNORVATECPublishContentWindowMessage(VRMeeting.Data.PublishedContentWindowData data)
        {
            // The whole window data travels as a single JSON string item.
            Send(MessageCode.NORVATECPublishContentWindow, NetworkTargets.OTHERS, false, JsonUtility.ToJson(data));
        }

        public void SendNORVATECUnpublishContentWindowMessage(string guid)
        {
            Send(MessageCode.NORVATECUnpublishContentWindow, NetworkTargets.OTHERS, false, guid);
        }

        public void SendNORVATECChangeContentWindowScaleMessage(string guid, Vector3 scale)
        {
            Send(MessageCode.NORVATECChangeContentWindowScale, NetworkTargets.OTHERS, false, guid, scale);
        }

        public void SendNORVATECChangeContentWindowTransformMessage(string guid, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // Four items in this order: guid, position, rotation, scale.
            Send(MessageCode.NORVATECChangeContentWindowTransform, NetworkTargets.OTHERS, false, guid, position, rotation, scale);
        }

        /// <summary>A room member asks the window's owner for control of it.</summary>
        public void SendNORVATECRequestControlContentWindowMessage(string guid, string ownerId, string requesterId)
        {
            // The payload holds guid, owner and requester in this order, the same order the
            // unrequest and reject messages use.
            Send(MessageCode.NORVATECRequestControlContentWindow, NetworkTargets.OTHERS, false, guid, ownerId, requesterId);
        }

        /// <summary>The requester takes the request (or the co-ownership) back.</summary>
        public void SendNORVATECUnrequestControlContentWindowMessage(string guid, string ownerId, string requesterId)
        {
            Send(MessageCode.NORVATECUnrequestControlContentWindow, NetworkTargets.OTHERS, false, guid, ownerId, requesterId);
        }

        public void SendNORVATECRejectRequestControlContentWindowMessage(string guid, string ownerId, string requesterId)
        {
            Send(MessageCode.NORVATECRejectRequestControlContentWindow, NetworkTargets.OTHERS, false, guid, ownerId, requesterId);
        }
        #endregion

        #region Shared 3D models
        private void OnMessage(MessageCode code, string senderId)
        {
            Debug.Log("[VRMeetingMultiplayerManager][OnMessage] " + code + " from " + senderId);
            switch (code)
            {
                case MessageCode.Play3DModel:
                case MessageCode.AskToRefresh3DModelData:
                    // Both codes fetch the full model list again instead of reading a payload.
                    Request3DModels();
                    break;
            }
        }

        /// <summary>Reads the room's model records and raises the play event of each.</summary>
        private void Request3DModels()
        {
            RetrieveContentRoomData input = new RetrieveContentRoomData();
            // The request uses the current file room's id and token.
            input.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            input.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            new VrMeetingWebServiceHelper().GetContentRoomDataRequest(input, OnContentRoomData,
                (string err) => Debug.LogError("[VRMeetingMultiplayerManager][Request3DModels] " + err));
        }

        private void OnContentRoomData(string inData)
        {
            // The response is JSON whose data field is itself a JSON string, so it is parsed
            // twice.
            RequestRoomDataEvent roomData = JsonUtility.FromJson<RequestRoomDataEvent>(inData);
            ContentRoomModels contentRoom = JsonUtility.FromJson<ContentRoomModels>(roomData.data);
            // A response without models raises nothing.
            foreach (UpdateContentRoomDataCoOwnerIds model in contentRoom.models ?? new UpdateContentRoomDataCoOwnerIds[0])
            {
                VRMeeting3DModelState state = new VRMeeting3DModelState();
                state.FromJson(model.data);
                FileOpUiEvents.FileBlobInfoData blob = state.AssetBundleBlobInfo;
                // A missing blob gives no urls. The location and url arrays come from the same
                // entries, so index i in both belongs to the same blob url.
                FileOpUiEvents.BlobServiceUrlData[] blobUrls = blob?.blobServiceURL ?? new FileOpUiEvents.BlobServiceUrlData[0];
                // Rotation and scale are always identity and one, not read from the record. The
                // record's own id goes last and identifies the model in UnShare3DModel messages.
                EventBus.TriggerEvent(new VRMeetingMultiplayerPlay3DModelEvent(state.ownerId, state.fileName, state.underFolder, state.objectName, state.isOriginalModel,
                    model.coOwnerIds, false, state.modelInitPosition, Quaternion.identity, Vector3.one, blobUrls.Select(b => b.location).ToArray(), blobUrls.Select(b => b.url).ToArray(),
                    blob?.cdnServiceURL, blob?.polygonService?.fileUrl, true, state.isLocked, state.isAutoRotating, state.createTimeStamp, state.ownerName,
                    state.lastWriteTimeStamp, model.id));
            }
        }
        #endregion
    }
}
