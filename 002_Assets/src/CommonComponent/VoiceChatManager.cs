/*
 * Acts as a scene-wide front for a voice chat backend: Start creates the Photon voice prefab as a
 * child, takes its IVoiceChat component and can subscribe to NetworkManager room events. Joining a
 * game room activates voice and wires the backend's callbacks, and leaving the room or losing the
 * network deactivates voice and unwires them. A Disconnected/Connected/Reconnecting state machine,
 * driven by the backend's join and disconnect callbacks, starts and stops a ReconnectHandler,
 * which calls back through Reconnect and NotifyReconnectProgress. Most public calls reach the
 * backend only while isVoiceChatReady is true, and the virtual On* hooks let subclasses react to
 * events.
 */
using System.Collections.Generic;
using Photon.Voice.PUN;
using UnityEngine;
using UnityEngine.Audio;

namespace CommonComponent
{
    public class VoiceChatManager : MonoBehaviour, IReconnect
    {
        /// <summary>
        /// Start handles only PhotonVoiceChat; any other value logs and returns, leaving no
        /// backend, no NetworkManager subscriptions and no ReconnectHandler.
        /// </summary>
        public VoiceChatSolution voiceChatSolution;
        /// <summary>
        /// Instantiated under this object's transform in Start; it must carry a component
        /// implementing IVoiceChat, or currentVoiceChatInstance stays null and ActivateVoice never
        /// marks voice as ready.
        /// </summary>
        public GameObject photonVoiceChatPrefab;
        public GameObject photonVoiceChatMobileIOSPrefab;
        public GameObject photonVoiceChatMobileMacOSPrefab;
        [SerializeField] private GameObject photonVoiceChatMobileAndroidPrefab;
        /// <summary>
        /// When true, Start subscribes to NetworkManager so that room join, room leave and
        /// disconnect events drive ActivateVoice and DeactivateVoice.
        /// </summary>
        [SerializeField] protected bool autoBindToNetworkManagerEvent = true;
        /// <summary>
        /// Both decides whether the backend emits other-player speaking events and whether those
        /// two handlers are subscribed; it must not change between ActivateVoice and
        /// DeactivateVoice, because unsubscribing checks it again.
        /// </summary>
        [SerializeField] protected bool isEnableOtherPlayerSpeakingEvent;
        /// <summary>
        /// Optional voice-activity detector; when it is null or reports no support, detection calls
        /// do nothing and IsLocalPlayerSpeaking returns false.
        /// </summary>
        [SerializeField] protected CommonComponent.Vad.VadUtil vadUtil;
        /// <summary>
        /// Holds the last retry number reported through NotifyReconnectProgress; it is compared
        /// with maxReconnectCount when a disconnect arrives during Reconnecting, and reset to 0 on
        /// activation and at the start of each reconnect run.
        /// </summary>
        protected int currentReconnectCount;
        protected IVoiceChat currentVoiceChatInstance;

        /// <summary>
        /// True only from an ActivateVoice that found a backend until the next DeactivateVoice.
        /// </summary>
        protected bool isVoiceChatReady;
        /// <summary>
        /// Both values are passed as ints to ReconnectHandler in Start, so later changes don't
        /// reach the handler, though maxReconnectCount is still read when deciding to give up.
        /// </summary>
        protected int maxReconnectCount = 15;
        protected int reconnectInterval = 2000;
        /// <summary>
        /// Set on resume and consumed by the next join callback from Disconnected to restore the
        /// saved mute state; StopListeningNetworkManagerEvent clears it.
        /// </summary>
        private bool isResuming;
        private ReconnectHandler reconnectHandler;
        /// <summary>
        /// Starts as Disconnected, the enum's first member.
        /// </summary>
        private State currentState;
        private static VoiceChatManager _instance;
        /// <summary>
        /// Keeps the mute state captured on pause, so it can be reapplied after resume.
        /// </summary>
        private VoiceChatStoredStatus voiceChatStoredStatus = new VoiceChatStoredStatus();

        /// <summary>
        /// Finds the first active VoiceChatManager in the scene on first access and caches it; when
        /// none exists it logs an error and returns null, and the next access searches again.
        /// </summary>
        public static VoiceChatManager instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed manager as null, so a destroyed
                // cached instance triggers a new search.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(VoiceChatManager)) as VoiceChatManager;
                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active VoiceChatManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        protected virtual void Start()
        {
            if (voiceChatSolution == VoiceChatSolution.PhotonVoiceChat)
            {
                if (photonVoiceChatPrefab != null)
                {
                    var voiceChatInstance = Instantiate(photonVoiceChatPrefab, transform);
                    currentVoiceChatInstance = voiceChatInstance.GetComponent<IVoiceChat>();

                    // Turns off the Photon voice client's automatic connect and join, leaving
                    // connection to the backend calls this manager makes.
                    PunVoiceClient.Instance.AutoConnectAndJoin = false;

                    Debug.Log("[VoiceChatManager][Start] Instantiate Photon voice chat!!!");
                }
            }
            else
            {
                Debug.Log("[VoiceChatManager][Start] Voice chat solution not supported!!!");
                // Returning here skips both the NetworkManager subscription and creation of the
                // ReconnectHandler.
                return;
            }

            if (autoBindToNetworkManagerEvent)
            {
                Debug.Log("[VoiceChatManager][Start] Auto bind to NetworkManager event");
                StartListeningNetworkManagerEvent();
            }

            // Created last, after the backend exists; the handler receives this as IReconnect, so
            // its retries come back through Reconnect and NotifyReconnectProgress.
            reconnectHandler = new ReconnectHandler(this, maxReconnectCount, reconnectInterval);
        }

        protected virtual void OnDestroy()
        {
            // Because StopListeningNetworkManagerEvent also deactivates voice, destroying the
            // manager removes backend subscriptions and stops any reconnect run.
            StopListeningNetworkManagerEvent();
        }

        /// <summary>
        /// Pausing saves the mute state and stops recording; resuming only sets isResuming, and the
        /// saved state is reapplied when the backend next reports a join while the state is
        /// Disconnected.
        /// </summary>
        protected void ApplicationPauseHandler(bool pauseStatus)
        {
            Debug.Log("[VoiceChatManager][ApplicationPauseHandler] Pause status: " + pauseStatus);
            if (pauseStatus)
            {
                StartPausing();
            }
            else
            {
                StartResuming();
            }
        }

        /// <summary>
        /// IReconnect member: asks the backend to connect again, and the result arrives later
        /// through LocalPlayerJoinedSessionCallback or LocalPlayerDisconnectedCallback.
        /// </summary>
        public void Reconnect()
        {
            if (currentVoiceChatInstance != null)
            {
                currentVoiceChatInstance.ConnectVoice();
            }
        }

        /// <summary>
        /// Records the retry number for the give-up check; with the default maxReconnectCount of
        /// 15, a disconnect that arrives after NotifyReconnectProgress(15) ends the reconnect run.
        /// </summary>
        public void NotifyReconnectProgress(int retryCount)
        {
            currentReconnectCount = retryCount;
            OnLocalPlayerStartRejoiningSession(retryCount);
        }

        protected void ActivateVoice(string microphone = "")
        {
            if (currentVoiceChatInstance != null)
            {
                // The HMD head object is passed as the local player's transform and may be null.
                var localPlayerTransform = VRSystem.instance.HmdManager.CameraHeadObj == null ? null : VRSystem.instance.HmdManager.CameraHeadObj;
                // The network solution is looked up from NetworkManager's current type, so
                // NetworkManager.instance must exist here; the local id comes from the virtual
                // GetLocalPlayerId, which returns an empty string unless a subclass overrides it.
                currentVoiceChatInstance.ActivateVoice(NetworkManager.instance.GetNetworkSolution(NetworkManager.instance.GetNetworkType()), localPlayerTransform, GetLocalPlayerId(), isEnableOtherPlayerSpeakingEvent, microphone);
                // These subscriptions must match the ones DeactivateVoice removes, including the
                // conditional speaking pair.
                currentVoiceChatInstance.StartListeningToLocalPlayerJoinedSessionEvent(LocalPlayerJoinedSessionCallback);
                currentVoiceChatInstance.StartListeningToLocalPlayerDisconnectedEvent(LocalPlayerDisconnectedCallback);
                currentVoiceChatInstance.StartListeningToOtherPlayerJoinedSessionEvent(OnOtherPlayerJoinedSession);
                currentVoiceChatInstance.StartListeningToOtherPlayerLeftSessionEvent(OnOtherPlayerLeftSession);
                if (isEnableOtherPlayerSpeakingEvent)
                {
                    currentVoiceChatInstance.StartListeningToOtherPlayerStartedSpeakingEvent(OnOtherPlayerStartedSpeaking);
                    currentVoiceChatInstance.StartListeningToOtherPlayerStoppedSpeakingEvent(OnOtherPlayerStoppedSpeaking);
                }
                currentVoiceChatInstance.StartListeningToLocalPlayerStartedSpeakingEvent(OnLocalPlayerStartedSpeaking);
                currentVoiceChatInstance.StartListeningToLocalPlayerStoppedSpeakingEvent(OnLocalPlayerStoppedSpeaking);
                // Ready is set only after every subscription is in place, and retry counting
                // starts fresh.
                isVoiceChatReady = true;

                currentReconnectCount = 0;
            }
        }

        protected void DeactivateVoice()
        {
            Debug.Log("[VoiceChatManager][DeactivateVoice]");
            // Stops the reconnect run first, so a pending retry cannot reconnect after teardown.
            reconnectHandler.StopReconnect();

            if (currentVoiceChatInstance != null)
            {
                currentVoiceChatInstance.StopListeningToLocalPlayerJoinedSessionEvent(LocalPlayerJoinedSessionCallback);
                currentVoiceChatInstance.StopListeningToLocalPlayerDisconnectedEvent(LocalPlayerDisconnectedCallback);
                currentVoiceChatInstance.StopListeningToOtherPlayerJoinedSessionEvent(OnOtherPlayerJoinedSession);
                currentVoiceChatInstance.StopListeningToOtherPlayerLeftSessionEvent(OnOtherPlayerLeftSession);
                if (isEnableOtherPlayerSpeakingEvent)
                {
                    currentVoiceChatInstance.StopListeningToOtherPlayerStartedSpeakingEvent(OnOtherPlayerStartedSpeaking);
                    currentVoiceChatInstance.StopListeningToOtherPlayerStoppedSpeakingEvent(OnOtherPlayerStoppedSpeaking);
                }
                currentVoiceChatInstance.StopListeningToLocalPlayerStartedSpeakingEvent(OnLocalPlayerStartedSpeaking);
                currentVoiceChatInstance.StopListeningToLocalPlayerStoppedSpeakingEvent(OnLocalPlayerStoppedSpeaking);

                currentVoiceChatInstance.DeactivateVoice();
            }

            // Returning to Disconnected makes the next join callback count as a fresh join, with
            // the optional resume restore, and not as a rejoin.
            currentState = State.Disconnected;
            isVoiceChatReady = false;
        }

        public void SetMicrophone(IVoiceChat.MicrophoneType micType, bool forceRestart = false, string microphoneName = "")
        {
            if (currentVoiceChatInstance != null) currentVoiceChatInstance.SetMicrophone(micType, forceRestart, microphoneName);
        }



        /// <summary>
        /// Returns Unknown when there is no backend.
        /// </summary>
        public IVoiceChat.MicrophoneType GetMicrophoneType()
        {
            if (currentVoiceChatInstance != null) return currentVoiceChatInstance.GetMicrophoneType();
            return IVoiceChat.MicrophoneType.Unknown;
        }

        public void StartListeningNetworkManagerEvent()
        {
            // Subscribes only when a NetworkManager exists with a network type other than None;
            // otherwise nothing activates voice automatically.
            if (NetworkManager.instance != null && NetworkManager.instance.GetNetworkType() != NetworkType.None)
            {
                Debug.Log("[VoiceChatManager][Start] Adding callbacks to NetworkManager.");
                NetworkManager.instance.StartListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
                NetworkManager.instance.StartListenOnLeftGameEvent(PlayerLeftRoomCallback);
                NetworkManager.instance.StartListenOnDisconnectedFromNetworkEvent(DisconnectedFromNetworkCallback);

                NetworkManager.instance.StartListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
            }
        }

        public void StopListeningNetworkManagerEvent()
        {
            // Clears the pending resume flag and deactivates voice even when no NetworkManager
            // subscription was made.
            isResuming = false;
            DeactivateVoice();

            if (NetworkManager.instance != null && NetworkManager.instance.GetNetworkType() != NetworkType.None)
            {
                NetworkManager.instance.StopListenOnJoinedGameEvent(PlayerJoinedRoomCallback);
                NetworkManager.instance.StopListenOnLeftGameEvent(PlayerLeftRoomCallback);
                NetworkManager.instance.StopListenOnDisconnectedFromNetworkEvent(DisconnectedFromNetworkCallback);

                NetworkManager.instance.StopListenOnPlayerConnectedEvent(OtherPlayerJoinedRoomCallback);
            }
        }

        public bool IsJoinedVoiceChatSession()
        {
            return currentVoiceChatInstance.IsJoinedVoiceChatSession();
        }

        /// <summary>
        /// The broadcast and group calls below are ignored until ActivateVoice has marked voice as
        /// ready.
        /// </summary>
        public void StartSpeakingToAll()
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StartSpeakingToAll();
        }

        public void StopSpeakingToAll()
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StopSpeakingToAll();
        }

        public void StartSpeakingToGroup(byte groupId)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StartSpeakingToGroup(groupId);
        }

        public void StopSpeakingToGroup(byte groupId)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StopSpeakingToGroup(groupId);
        }

        public void StartListeningToGroup(byte groupId)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StartListeningToGroup(groupId);
        }

        public void StopListeningToGroup(byte groupId)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.StopListeningToGroup(groupId);
        }

        /// <summary>
        /// Forwards without checking isVoiceChatReady and then notifies subclasses; RestoreStatus
        /// calls it to reapply the saved mute state.
        /// </summary>
        public virtual void MuteLocalPlayer(bool isMute)
        {
            Debug.Log("[VoiceChatManager][MuteLocalPlayer] " + isMute);

            currentVoiceChatInstance.MuteLocalPlayer(isMute);

            OnLocalPlayerMute(isMute);
        }

        public void DeafeningLocalPlayer(bool isDeafen)
        {
            if (!isVoiceChatReady) return;

            currentVoiceChatInstance.DeafenLocalPlayer(isDeafen);
        }

        public void LocallyMuteRemotePlayer(string playerId, bool isMute)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.LocallyMuteRemotePlayer(playerId, isMute);
        }

        public virtual bool IsLocalPlayerMute()
        {
            return currentVoiceChatInstance.IsLocalPlayerMute();
        }

        /// <summary>
        /// Before activation or after deactivation this reports true, so callers see the local
        /// player as deafened while no session is active.
        /// </summary>
        public bool IsLocalPlayerDeafening()
        {
            if (!isVoiceChatReady) return true;

            return currentVoiceChatInstance.IsLocalPlayerDeafening();
        }

        /// <summary>
        /// Reads mute from NetworkManager's remote player info, not from the voice backend, so it
        /// works before voice is ready; no manager, an empty id, a network id of -1 or missing info
        /// each yield false.
        /// </summary>
        public bool IsRemotePlayerMute(string playerId)
        {
            if (NetworkManager.instance != null && !string.IsNullOrEmpty(playerId))
            {
                int playerNetworkId = NetworkManager.instance.GetPlayerNetworkId(playerId);
                if (playerNetworkId != -1)
                {
                    var remotePlayerInfo = NetworkManager.instance.GetRemotePlayerInfo(playerNetworkId);
                    if (remotePlayerInfo != null)
                    {
                        return remotePlayerInfo.isMute;
                    }
                }
            }

            return false;
        }

        public AudioSource GetOtherPlayerAudioSource(string playerId)
        {
            Debug.Log("[VoiceChatManager][GetOtherPlayerAudioSource] Player id: " + playerId);
            if (!isVoiceChatReady) return null;

            return currentVoiceChatInstance.GetOtherPlayerAudioSource(playerId);
        }

        public SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId)
        {
            Debug.Log("[VoiceChatManager][GetOtherPlayerSessionAudioInfo] Player id: " + playerId);
            if (!isVoiceChatReady) return null;

            return currentVoiceChatInstance.GetOtherPlayerSessionAudioInfo(playerId);
        }

        /// <summary>
        /// Ignored when voice is not ready, the id is null or empty, or the target is null; the
        /// same guards apply to stopping tracking and to registering audio objects.
        /// </summary>
        public void StartSpatialTrackObject(string playerId, GameObject targetObj)
        {
            if (!isVoiceChatReady || string.IsNullOrEmpty(playerId) || targetObj == null) return;

            Debug.Log("[VoiceChatManager][StartSpatialTrackObject] Player id: " + playerId);

            currentVoiceChatInstance.StartSpatialTrackObject(playerId, targetObj);
        }

        public void StopSpatialTrackObject(string playerId, GameObject targetObj)
        {
            if (!isVoiceChatReady || string.IsNullOrEmpty(playerId) || targetObj == null)
                return;

            Debug.Log("[VoiceChatManager][StopSpatialTrackObject] Player id: " + playerId);

            currentVoiceChatInstance.StopSpatialTrackObject(playerId, targetObj);
        }

        public void RegisterPlayerAudioObject(string playerId, GameObject audioObj)
        {
            if (!isVoiceChatReady || string.IsNullOrEmpty(playerId) || audioObj == null)
                return;

            Debug.Log("[VoiceChatManager][RegisterPlayerAudioObject] Player id: " + playerId);

            currentVoiceChatInstance.RegisterPlayerAudioObject(playerId, audioObj);
        }

        public void SetSpatialize(bool isEnable)
        {
            if (!isVoiceChatReady)
            {
                return;
            }

            currentVoiceChatInstance.SetSpatialize(isEnable);
        }

        public bool GetSpatialize()
        {
            // The short-circuit means the backend is never queried before activation, and the
            // result is false then.
            return isVoiceChatReady && currentVoiceChatInstance.GetSpatialize();
        }

        public void StartDetectLocalPlayerSpeak()
        {
            // Subscribes before starting VAD so that no early detection is dropped; stopping
            // reverses the order, ending detection before unsubscribing.
            if (vadUtil != null && vadUtil.IsSupportVadFeature)
            {
                Debug.Log("[VoiceChatManager][StartDetectLocalPlayerSpeak]");

                vadUtil.StartListeningToDetectedEvent(OnVadDetected);
                vadUtil.StartVAD();
            }
        }

        public void StopDetectLocalPlayerSpeak()
        {
            if (vadUtil != null && vadUtil.IsSupportVadFeature)
            {
                Debug.Log("[VoiceChatManager][StopDetectLocalPlayerSpeak]");

                vadUtil.StopVAD();
                vadUtil.StopListeningToDetectedEvent(OnVadDetected);
            }
        }

        public bool IsLocalPlayerSpeaking()
        {
            return vadUtil != null && vadUtil.IsSpeaking();
        }

        public void RestartAudioSource()
        {
            if (!isVoiceChatReady)
            {
                return;
            }

            currentVoiceChatInstance.RestartAudioSource();
        }

        /// <summary>
        /// Recording calls are forwarded without the readiness check.
        /// </summary>
        public void StartRecording()
        {
            currentVoiceChatInstance.StartRecording();
        }

        public void StopRecording()
        {
            currentVoiceChatInstance.StopRecording();
        }

        public void EnableAEC(bool enable)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.EnableAEC(enable);
        }

        public void EnableNoiseSuppression(bool enable)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.EnableNoiseSuppression(enable);
        }

        public bool IsAECEnabled()
        {
            if (!isVoiceChatReady) {
                return false;
            }
            return currentVoiceChatInstance.IsAECEnabled();
        }

        public bool IsNoiseSuppressionEnabled()
        {
            if (!isVoiceChatReady) {
                return false;
            }
            return currentVoiceChatInstance.IsNoiseSuppressionEnabled();
        }

        /// <summary>
        /// Unlike the echo cancellation and noise suppression calls, these AGC calls skip the
        /// readiness check.
        /// </summary>
        public void EnableAGC(bool enable)
        {
            currentVoiceChatInstance.EnableAGC(enable);
        }

        public bool IsAGCEnabled()
        {
            return currentVoiceChatInstance.IsAGCEnabled();
        }

        public void SetVoiceDetectionThreshold(float threshold)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.SetVoiceDetectionThreshold(threshold);
        }

        public float GetVoiceDetectionThreshold()
        {
            // Reports 0 while voice is not ready.
            return !isVoiceChatReady ? 0f : currentVoiceChatInstance.GetVoiceDetectionThreshold();
        }

        public void SetRoomProperties(Dictionary<string, object> properties)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.SetRoomProperties(properties);
        }

        public Dictionary<string, object> GetRoomProperties()
        {
            // While not ready this returns a new empty dictionary, so the result is never null
            // from this branch, but changes to it don't reach the backend.
            return !isVoiceChatReady ? new Dictionary<string, object>() : currentVoiceChatInstance.GetRoomProperties();
        }

        public bool CreateVoiceGroup(out byte groupId)
        {
            // The out parameter must be set before the early return; a false result leaves groupId
            // at 0.
            groupId = 0;
            if (!isVoiceChatReady) {
                return false;
            }
            return currentVoiceChatInstance.CreateVoiceGroup(out groupId);
        }

        public void RemoveVoiceGroup(byte groupId)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.RemoveVoiceGroup(groupId);
        }

        /// <summary>
        /// Checks only that a backend exists, not readiness, so groups can be occupied or released
        /// before activation.
        /// </summary>
        public void OccupyVoiceGroup(byte id)
        {
            if (currentVoiceChatInstance != null) currentVoiceChatInstance.OccupyVoiceGroup(id);
        }

        public void ReleaseOccupiedVoiceGroups()
        {
            if (currentVoiceChatInstance != null) currentVoiceChatInstance.ReleaseOccupiedVoiceGroups();
        }

        public void SetMicrophone(string microphone)
        {
            currentVoiceChatInstance.SetMicrophone(microphone);
        }


        public void SetOthersVoiceChatVolume(string playerId, float volume)
        {
            currentVoiceChatInstance.SetOthersVoiceChatVolume(playerId, volume);
        }

        public bool ResetLocalAudio()
        {
            // Returns false when there is no backend.
            return currentVoiceChatInstance != null && currentVoiceChatInstance.ResetLocalAudio();
        }

        public bool IsWebRtcDspEnabled()
        {
            return isVoiceChatReady && currentVoiceChatInstance.IsWebRtcDspEnabled();
        }

        public void EnableWebRtcDsp(bool enable)
        {
            if (!isVoiceChatReady)
            {
                return;
            }
            currentVoiceChatInstance.EnableWebRtcDsp(enable);
        }

        /// <summary>
        /// Applies all three processing flags in one call, only while ready.
        /// </summary>
        public void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS)
        {
            if (!isVoiceChatReady)
            {
                return;
            }
            currentVoiceChatInstance.SetPhotonAudioProcessSetting(bAEC, bAGC, bNS);
        }

        public void RestartOtherSpeakers()
        {
            if (!isVoiceChatReady)
            {
                return;
            }
            currentVoiceChatInstance.RestartOtherSpeakers();
        }

        public void KeepOtherPlayerVoiceObject(string playerId)
        {
            if (!isVoiceChatReady) return;
            currentVoiceChatInstance.KeepOtherPlayerVoiceObject(playerId);
        }

        private void DisconnectedFromNetworkCallback(NetworkConnectionErrorCode errorCode)
        {
            // The error code is not passed on; subclasses receive the parameterless
            // OnDisconnectedFromNetwork.
            DeactivateVoice();

            OnDisconnectedFromNetwork();
        }

        private void PlayerJoinedRoomCallback(PlayerInfo[] playerInfoList)
        {
            // Voice is activated before subclasses are notified, so OnPlayerJoinedRoom can already
            // use the calls gated on readiness; ids are copied in the same order, and an empty
            // list gives an empty array.
            ActivateVoice();

            var playersId = new string[playerInfoList.Length];
            for (var i = 0; i < playerInfoList.Length; i++)
            {
                playersId[i] = playerInfoList[i].playerId;
            }

            OnPlayerJoinedRoom(playersId);
        }

        private void PlayerLeftRoomCallback()
        {
            DeactivateVoice();

            OnPlayerLeftRoom();
        }

        /// <summary>
        /// Only the local mute state is captured.
        /// </summary>
        private void SaveCurrentStatus()
        {
            voiceChatStoredStatus.isLocalPlayerMute = IsLocalPlayerMute();
            Debug.Log($"[VoiceChatManager][SaveCurrentStatus] isLocalPlayerMute: {voiceChatStoredStatus.isLocalPlayerMute}");
        }

        private void RestoreStatus()
        {
            MuteLocalPlayer(voiceChatStoredStatus.isLocalPlayerMute);
            Debug.Log($"[VoiceChatManager][RestoreStatus] isLocalPlayerMute: {voiceChatStoredStatus.isLocalPlayerMute}");
        }

        private void OtherPlayerJoinedRoomCallback(PlayerInfo playerInfo)
        {
            OnOtherPlayerJoinedRoom(playerInfo.playerId);
        }

        private void LocalPlayerDisconnectedCallback(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log($"[VoiceChatManager][LocalPlayerDisconnectedCallback] currentState: {currentState}, disconnectedCause: {disconnectedCause}");
            // From Connected, a disconnect whose cause isn't None starts a reconnect run and
            // reports the failure, while cause None ends in Disconnected. While Reconnecting,
            // disconnects are ignored until the retry count reaches the limit. In Disconnected
            // nothing happens.
            switch (currentState)
            {
                case State.Connected:
                    if (disconnectedCause != VoiceChatDisconnectedCause.None)
                    {
                        currentState = State.Reconnecting;
                        // The count is reset before retries begin, so a count left from an earlier
                        // run cannot match the limit at once.
                        currentReconnectCount = 0;
                        reconnectHandler.StartReconnect();
                        OnLocalPlayerVoiceConnectionFail(disconnectedCause);
                    }
                    else
                    {
                        currentState = State.Disconnected;
                        OnDisconnectedFromNetwork(disconnectedCause);
                    }
                    break;
                case State.Reconnecting:
                    // Equality means this fires only after NotifyReconnectProgress reported
                    // exactly maxReconnectCount; with 15, a disconnect after retry 15 gives up,
                    // while one after retry 14 keeps waiting.
                    if (currentReconnectCount == maxReconnectCount)
                    {
                        currentState = State.Disconnected;
                        reconnectHandler.StopReconnect();
                        OnLocalPlayerRejoinSessionFailed();
                        OnDisconnectedFromNetwork(disconnectedCause);
                    }
                    break;
            }
        }

        private void LocalPlayerJoinedSessionCallback()
        {
            Debug.Log("[VoiceChatManager][LocalPlayerJoinedSessionCallback]");
            // From Disconnected this is a first join, restoring mute when resuming; from
            // Reconnecting it ends the retries and reports a rejoin. From Connected it notifies
            // nothing, and isResuming stays set.
            switch (currentState)
            {
                case State.Disconnected:
                    if (isResuming)
                    {
                        isResuming = false;
                        RestoreStatus();
                    }
                    OnLocalPlayerJoinedSession();
                    break;
                case State.Reconnecting:
                    reconnectHandler.StopReconnect();
                    OnLocalPlayerRejoinedSession();
                    break;
            }
            // Every join ends in Connected, whatever the prior state.
            currentState = State.Connected;
        }

        /// <summary>
        /// Routes local VAD results into the same speaking hooks the backend drives after
        /// ActivateVoice, so both sources can fire them while both are active.
        /// </summary>
        private void OnVadDetected(bool detected)
        {
            if (detected)
            {
                OnLocalPlayerStartedSpeaking();
            }
            else
            {
                OnLocalPlayerStoppedSpeaking();
            }
        }

        /// <summary>
        /// The default empty id is what ActivateVoice hands to the backend unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual string GetLocalPlayerId()
        {
            Debug.Log("[VoiceChatManager][GetLocalPlayerId]Not implemented.");
            return string.Empty;
        }

        /// <summary>
        /// The virtual hooks below only log by default; subclasses override them to react.
        /// </summary>
        protected virtual void OnPlayerJoinedRoom(string[] playersId)
        {
            Debug.Log("[VoiceChatManager][OnPlayerJoinedRoom]Not implemented.");
        }

        protected virtual void OnPlayerLeftRoom()
        {
            Debug.Log("[VoiceChatManager][OnPlayerLeftRoom]Not implemented.");
        }

        protected virtual void OnDisconnectedFromNetwork()
        {
            Debug.Log("[VoiceChatManager][OnDisconnectedFromNetwork]Not implemented.");
        }

        /// <summary>
        /// This overload is the one the voice state machine calls; the parameterless one follows a
        /// network disconnect.
        /// </summary>
        protected virtual void OnDisconnectedFromNetwork(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log("[VoiceChatManager][OnDisconnectedFromNetwork]Not implemented.");
        }

        protected virtual void OnLocalPlayerVoiceConnectionFail(VoiceChatDisconnectedCause disconnectedCause)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerVoiceConnectionFail]Not implemented.");
        }

        protected virtual void OnOtherPlayerVoiceStatusChanged(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerVoiceStatusChanged]Not implemented.");
        }

        protected virtual void OnOtherPlayerJoinedRoom(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerJoinedRoom]Not implemented.");
        }

        protected virtual void OnLocalPlayerJoinedSession()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerJoinedSession]");
        }

        public virtual void OnLocalPlayerStartRejoiningSession(int retryCount)
        {
            Debug.Log($"[VoiceChatManager][OnLocalPlayerStartRejoiningSession]Not implemented.");
        }

        public virtual void OnLocalPlayerRejoinedSession()
        {
            Debug.Log($"[VoiceChatManager][OnLocalPlayerRejoinedSession]Not implemented.");
        }

        public virtual void OnLocalPlayerRejoinSessionFailed()
        {
            Debug.Log($"[VoiceChatManager][OnLocalPlayerRejoinSessionFailed]Not implemented.");
        }

        protected virtual void OnOtherPlayerJoinedSession(string playerId, SessionAudioInfo audioSource)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerJoinedSession]Not implemented.");
        }

        protected virtual void OnOtherPlayerLeftSession(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerLeftSession]Not implemented.");
        }

        protected virtual void OnOtherPlayerStartedSpeaking(string playerId, AudioSource audioSource)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerStartedSpeaking]Not implemented.");
        }

        protected virtual void OnOtherPlayerStoppedSpeaking(string playerId)
        {
            Debug.Log("[VoiceChatManager][OnOtherPlayerStoppedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerStartedSpeaking()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerStartedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerStoppedSpeaking()
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerStoppedSpeaking]Not implemented.");
        }

        protected virtual void OnLocalPlayerMute(bool isMute)
        {
            Debug.Log("[VoiceChatManager][OnLocalPlayerMute]Not implemented.");
        }

        /// <summary>
        /// Saves mute first, then stops recording directly on the backend, whether or not voice is
        /// ready.
        /// </summary>
        protected virtual void StartPausing()
        {
            Debug.Log("[VoiceChatManager][StartPausing]");
            SaveCurrentStatus();
            if (currentVoiceChatInstance != null) currentVoiceChatInstance.StopRecording();
        }

        protected virtual void StartResuming()
        {
            Debug.Log("[VoiceChatManager][StartResuming]");
            // Only sets the flag; if the state is still Connected when the next join arrives, no
            // restore happens and the flag stays set.
            isResuming = true;
        }


        private enum State
        {
            Disconnected,
            Connected,
            Reconnecting
        }

        /// <summary>
        /// Both mixer-group getters return null unless a subclass overrides them.
        /// </summary>
        public virtual AudioMixerGroup GetAudioMixerGroup3DSpeech()
        {
            Debug.Log("[VoiceChatManager][GetAudioMixerGroup3DSpeech] Not implemented.");
            return null;
        }

        public virtual AudioMixerGroup GetAudioMixerGroup2DSpeech()
        {
            Debug.Log("[VoiceChatManager][GetAudioMixerGroup2DSpeech] Not implemented.");
            return null;
        }

        /// <summary>
        /// Returns false by default.
        /// </summary>
        public virtual bool SePlayerAudioMixerGroup(string playerId, string groupName)
        {
            Debug.Log("[VoiceChatManager][SePlayerAudioMixerGroup] Not implemented.");
            return false;
        }

        /// <summary>
        /// Forwarded only while ready.
        /// </summary>
        public virtual void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, AudioSource audioSourceSetting, bool ignoreDirection)
        {
            if (!isVoiceChatReady) {
                return;
            }
            currentVoiceChatInstance.SetOtherPlayerSpatializeEffect(playerId, ignoreDistance, audioSourceSetting, ignoreDirection);
        }
    }
}
