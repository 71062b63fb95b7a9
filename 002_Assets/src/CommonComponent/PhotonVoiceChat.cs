/*
 * Implements IVoiceChat on Photon Voice. Awake takes the PunVoiceClient on this object, its
 * primary Recorder and that recorder's WebRtcAudioDsp, then registers for voice-room callbacks and
 * newly linked Speakers. ActivateVoice stores the player id and microphone, asks to join the voice
 * room and starts recording. DeactivateVoice marks the leave as requested, frees held groups and
 * disconnects. Remote voices are found by scanning the scene for Speakers that have an actor.
 * Their mute, volume and spatial settings are kept by user id so OnSpeakerLinked can apply them to
 * later speakers. Update turns transmit and playback changes into speaking events and moves
 * tracked speakers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The voice chat over Photon Voice (the object of VoiceChatManager's photonVoiceChatPrefab, with its PunVoiceClient and
    /// Recorder): the voice session in the game room's voice room, the local microphone (muted by not transmitting), interest
    /// groups, and each remote player's Speaker (its mutes, volume and spatial audio).
    /// </summary>
    public class PhotonVoiceChat : MonoBehaviour, IVoiceChat, IMatchmakingCallbacks, IInRoomCallbacks
    {
        /// <summary>
        /// Room property key prefix for group owners: group 3's owner id is stored under
        /// voiceGroup3.
        /// </summary>
        private const string VoiceGroupKeyPrefix = "voiceGroup";

        private PunVoiceClient voiceClient;
        private Recorder recorder;
        private WebRtcAudioDsp webRtcAudioDsp;

        private string localPlayerId;
        private bool isEnableOtherPlayerSpeakingEvent;
        /// <summary>
        /// True from DeactivateVoice until the next ConnectVoice; OnLeftRoom reads it to tell a
        /// requested leave from a drop.
        /// </summary>
        private bool isLeaving;
        private bool isMute;
        private bool isDeafen;
        /// <summary>
        /// Starts true, so the microphone transmits before any speaking call unless muted.
        /// MuteLocalPlayer and SetSpeaking both set TransmitEnabled to isSpeaking &amp;&amp;
        /// !isMute.
        /// </summary>
        private bool isSpeaking = true;
        private bool isSpatialize;
        /// <summary>
        /// The transmit state Update saw last frame, so local speaking events fire only on a
        /// change.
        /// </summary>
        private bool wasLocalSpeaking;
        /// <summary>
        /// Players currently reported as speaking, which keeps started and stopped events paired
        /// per player.
        /// </summary>
        private readonly HashSet<string> speakingPlayers = new HashSet<string>();
        /// <summary>
        /// These per-player settings are kept by user id even while the player has no Speaker, so
        /// OnSpeakerLinked can apply them when one appears.
        /// </summary>
        private readonly HashSet<string> locallyMutedPlayers = new HashSet<string>();
        private readonly Dictionary<string, float> playerVolumes = new Dictionary<string, float>();
        private readonly Dictionary<string, GameObject> trackedObjects = new Dictionary<string, GameObject>();
        /// <summary>
        /// Groups this client claimed in the room properties, for ReleaseOccupiedVoiceGroups. A
        /// list allows duplicates: occupying an id twice stores it twice, and each RemoveVoiceGroup
        /// drops one copy.
        /// </summary>
        private readonly List<byte> occupiedVoiceGroups = new List<byte>();

        private Action onLocalPlayerJoinedSession;
        private Action<VoiceChatDisconnectedCause> onLocalPlayerDisconnected;
        private Action<string, SessionAudioInfo> onOtherPlayerJoinedSession;
        private Action<string> onOtherPlayerLeftSession;
        private Action<string, AudioSource> onOtherPlayerStartedSpeaking;
        private Action<string> onOtherPlayerStoppedSpeaking;
        private Action onLocalPlayerStartedSpeaking;
        private Action onLocalPlayerStoppedSpeaking;

        private void Awake()
        {
            // GetComponent returns null when this object has no PunVoiceClient, and the next line
            // then throws NullReferenceException.
            voiceClient = GetComponent<PunVoiceClient>();
            recorder = voiceClient.PrimaryRecorder;
            webRtcAudioDsp = recorder.GetComponent<WebRtcAudioDsp>();
            recorder.AddPostProcessor(new VoiceChat.NoiseReducerProcessor());
            // Routes the voice client's room callbacks (OnJoinedRoom, OnLeftRoom, OnPlayerLeftRoom
            // and the empty ones) to this object.
            voiceClient.Client.AddCallbackTarget(this);
            // Fires when a remote stream gets a Speaker, so the stored settings reach it.
            voiceClient.SpeakerLinked += OnSpeakerLinked;
        }

        private void Update()
        {
            // Example: transmit false last frame and true now raises started once, and nothing
            // more fires until it turns false again.
            bool localSpeaking = recorder.IsCurrentlyTransmitting;
            if (localSpeaking != wasLocalSpeaking)
            {
                wasLocalSpeaking = localSpeaking;
                (localSpeaking ? onLocalPlayerStartedSpeaking : onLocalPlayerStoppedSpeaking)?.Invoke();
            }
            // Speakers() searches the whole scene, so this loop runs a scene-wide search every
            // frame.
            foreach (Speaker speaker in Speakers())
            {
                string playerId = speaker.Actor.UserId;
                // A destroyed target compares equal to null in Unity, so the speaker then stays
                // where it is.
                if (trackedObjects.TryGetValue(playerId, out GameObject target) && target != null)
                {
                    speaker.transform.position = target.transform.position;
                }
                // Acts only when IsPlaying disagrees with the set. If Add succeeds, the player was
                // not marked as speaking, so started fires; otherwise they were marked, have now
                // stopped, and are removed.
                if (isEnableOtherPlayerSpeakingEvent && speaker.IsPlaying != speakingPlayers.Contains(playerId))
                {
                    if (speakingPlayers.Add(playerId))
                    {
                        onOtherPlayerStartedSpeaking?.Invoke(playerId, speaker.GetComponent<AudioSource>());
                    }
                    else
                    {
                        speakingPlayers.Remove(playerId);
                        onOtherPlayerStoppedSpeaking?.Invoke(playerId);
                    }
                }
            }
        }

        // Session
        public void ActivateVoice(object networkSolution, GameObject localPlayerObject, string localPlayerId, bool isEnableOtherPlayerSpeakingEvent, string microphone)
        {
            Debug.Log("[PhotonVoiceChat][ActivateVoice] player: " + localPlayerId);
            this.localPlayerId = localPlayerId;
            this.isEnableOtherPlayerSpeakingEvent = isEnableOtherPlayerSpeakingEvent;
            // An empty or null name keeps the recorder's current microphone.
            if (!string.IsNullOrEmpty(microphone))
            {
                SetMicrophone(microphone);
            }
            // Recording starts right after the join is requested, without waiting for
            // OnJoinedRoom.
            ConnectVoice();
            recorder.StartRecording();
        }

        public void DeactivateVoice()
        {
            Debug.Log("[PhotonVoiceChat][DeactivateVoice]");
            // Set before Disconnect so the OnLeftRoom that follows reports None instead of
            // DisconnectByServer.
            isLeaving = true;
            recorder.StopRecording();
            // Released before Disconnect, while CurrentRoom can still take the property removals.
            ReleaseOccupiedVoiceGroups();
            voiceClient.Disconnect();
            // Speaking state is cleared without raising stopped events.
            speakingPlayers.Clear();
        }

        /// <summary>Joins the voice room of the game room; a try that cannot join reports the local player disconnected.</summary>
        public void ConnectVoice()
        {
            // Clears the requested-leave flag so a later unexpected leave reports
            // DisconnectByServer.
            isLeaving = false;
            // A false from ConnectAndJoinRoom while already in the voice room counts as success;
            // only a false outside a room raises a disconnect.
            if (!voiceClient.ConnectAndJoinRoom() && !voiceClient.Client.InRoom)
            {
                Debug.LogWarning("[PhotonVoiceChat][ConnectVoice] no game room to join the voice room of");
                onLocalPlayerDisconnected?.Invoke(VoiceChatDisconnectedCause.DisconnectByServer);
            }
        }

        public bool IsJoinedVoiceChatSession() => voiceClient.Client.InRoom;

        public void OnJoinedRoom()
        {
            Debug.Log("[PhotonVoiceChat][OnJoinedRoom] " + voiceClient.Client.CurrentRoom.Name);
            onLocalPlayerJoinedSession?.Invoke();
        }

        public void OnLeftRoom()
        {
            Debug.Log("[PhotonVoiceChat][OnLeftRoom] asked: " + isLeaving);
            // After DeactivateVoice, isLeaving is true and listeners get None; a leave with no
            // DeactivateVoice first gives DisconnectByServer.
            onLocalPlayerDisconnected?.Invoke(isLeaving ? VoiceChatDisconnectedCause.None : VoiceChatDisconnectedCause.DisconnectByServer);
        }

        public void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
        {
        }

        public void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
        {
            // Removed from the speaking set without a stopped event; listeners get the left event
            // instead.
            speakingPlayers.Remove(otherPlayer.UserId);
            onOtherPlayerLeftSession?.Invoke(otherPlayer.UserId);
        }

        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps)
        {
        }

        private void OnSpeakerLinked(Speaker speaker)
        {
            string playerId = speaker.Actor.UserId;
            AudioSource audioSource = speaker.GetComponent<AudioSource>();
            // Applies settings made before this speaker existed: deafen or a local mute silences
            // it, its stored volume or 1 is used, and the blend follows the global spatial flag (1
            // for 3D, 0 for 2D).
            audioSource.mute = isDeafen || locallyMutedPlayers.Contains(playerId);
            audioSource.volume = playerVolumes.TryGetValue(playerId, out float volume) ? volume : 1f;
            audioSource.spatialBlend = isSpatialize ? 1f : 0f;
            onOtherPlayerJoinedSession?.Invoke(playerId, GetOtherPlayerSessionAudioInfo(playerId));
        }

        /// <summary>
        /// Speakers without an actor yet are skipped, since every caller reads Actor.UserId.
        /// </summary>
        private static IEnumerable<Speaker> Speakers() => FindObjectsOfType<Speaker>().Where(s => s.Actor != null);

        /// <summary>
        /// The first match wins if two speakers share a user id; yields null when none matches.
        /// </summary>
        private static Speaker FindSpeaker(string playerId) => Speakers().FirstOrDefault(s => s.Actor.UserId == playerId);

        public void StartListeningToLocalPlayerJoinedSessionEvent(Action callback) => onLocalPlayerJoinedSession += callback;

        public void StopListeningToLocalPlayerJoinedSessionEvent(Action callback) => onLocalPlayerJoinedSession -= callback;

        public void StartListeningToLocalPlayerDisconnectedEvent(Action<VoiceChatDisconnectedCause> callback) => onLocalPlayerDisconnected += callback;

        public void StopListeningToLocalPlayerDisconnectedEvent(Action<VoiceChatDisconnectedCause> callback) => onLocalPlayerDisconnected -= callback;

        public void StartListeningToOtherPlayerJoinedSessionEvent(Action<string, SessionAudioInfo> callback) => onOtherPlayerJoinedSession += callback;

        public void StopListeningToOtherPlayerJoinedSessionEvent(Action<string, SessionAudioInfo> callback) => onOtherPlayerJoinedSession -= callback;

        public void StartListeningToOtherPlayerLeftSessionEvent(Action<string> callback) => onOtherPlayerLeftSession += callback;

        public void StopListeningToOtherPlayerLeftSessionEvent(Action<string> callback) => onOtherPlayerLeftSession -= callback;

        public void StartListeningToOtherPlayerStartedSpeakingEvent(Action<string, AudioSource> callback) => onOtherPlayerStartedSpeaking += callback;

        public void StopListeningToOtherPlayerStartedSpeakingEvent(Action<string, AudioSource> callback) => onOtherPlayerStartedSpeaking -= callback;

        public void StartListeningToOtherPlayerStoppedSpeakingEvent(Action<string> callback) => onOtherPlayerStoppedSpeaking += callback;

        public void StopListeningToOtherPlayerStoppedSpeakingEvent(Action<string> callback) => onOtherPlayerStoppedSpeaking -= callback;

        public void StartListeningToLocalPlayerStartedSpeakingEvent(Action callback) => onLocalPlayerStartedSpeaking += callback;

        public void StopListeningToLocalPlayerStartedSpeakingEvent(Action callback) => onLocalPlayerStartedSpeaking -= callback;

        public void StartListeningToLocalPlayerStoppedSpeakingEvent(Action callback) => onLocalPlayerStoppedSpeaking += callback;

        public void StopListeningToLocalPlayerStoppedSpeakingEvent(Action callback) => onLocalPlayerStoppedSpeaking -= callback;

        // Microphone
        public void SetMicrophone(IVoiceChat.MicrophoneType micType, bool forceRestart, string microphoneName)
        {
            Debug.Log("[PhotonVoiceChat][SetMicrophone] " + micType + " " + microphoneName);
            recorder.MicrophoneType = micType == IVoiceChat.MicrophoneType.Native ? Recorder.MicType.Photon : Recorder.MicType.Unity;
            recorder.MicrophoneDevice = microphoneName ?? "";
            recorder.SourceType = Recorder.InputSourceType.Microphone;
            // The restart happens only while recording is on; otherwise the new settings wait for
            // the next start.
            if (forceRestart && recorder.RecordingEnabled)
            {
                recorder.RestartRecording();
            }
        }

        public void SetMicrophone(string microphone) => SetMicrophone(IVoiceChat.MicrophoneType.Custom, true, microphone);

        /// <summary>
        /// Anything other than Photon's capture reads back as Custom, so an Unknown set earlier is
        /// returned as Custom.
        /// </summary>
        public IVoiceChat.MicrophoneType GetMicrophoneType() => recorder.MicrophoneType == Recorder.MicType.Photon ? IVoiceChat.MicrophoneType.Native : IVoiceChat.MicrophoneType.Custom;

        public void RestartAudioSource() => recorder.RestartRecording();

        public bool ResetLocalAudio()
        {
            recorder.RestartRecording();
            // Reports whether recording is enabled after the restart.
            return recorder.RecordingEnabled;
        }

        public void StartRecording() => recorder.StartRecording();

        public void StopRecording() => recorder.StopRecording();

        public void EnableAEC(bool enable) => webRtcAudioDsp.AEC = enable;

        public bool IsAECEnabled() => webRtcAudioDsp.AEC;

        public void EnableNoiseSuppression(bool enable) => webRtcAudioDsp.NoiseSuppression = enable;

        public bool IsNoiseSuppressionEnabled() => webRtcAudioDsp.NoiseSuppression;

        public void EnableAGC(bool enable) => webRtcAudioDsp.AGC = enable;

        public bool IsAGCEnabled() => webRtcAudioDsp.AGC;

        /// <summary>
        /// Turns the whole DSP component on or off; the AEC, AGC and noise suppression flags keep
        /// their values.
        /// </summary>
        public void EnableWebRtcDsp(bool enable) => webRtcAudioDsp.enabled = enable;

        public bool IsWebRtcDspEnabled() => webRtcAudioDsp.enabled;

        public void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS)
        {
            EnableAEC(bAEC);
            EnableAGC(bAGC);
            EnableNoiseSuppression(bNS);
        }

        public void SetVoiceDetectionThreshold(float threshold) => recorder.VoiceDetectionThreshold = threshold;

        public float GetVoiceDetectionThreshold() => recorder.VoiceDetectionThreshold;

        // Speaking, groups and mutes
        public void StartSpeakingToAll()
        {
            // Group 0 is Photon's default interest group, which every listener receives.
            recorder.InterestGroup = 0;
            SetSpeaking(true);
        }

        public void StopSpeakingToAll() => SetSpeaking(false);

        public void StartSpeakingToGroup(byte groupId)
        {
            recorder.InterestGroup = groupId;
            SetSpeaking(true);
        }

        public void StopSpeakingToGroup(byte groupId)
        {
            // Stopping a group that is not the current target is ignored, so a stale stop cannot
            // silence a newer group.
            if (recorder.InterestGroup == groupId)
            {
                SetSpeaking(false);
            }
        }

        /// <summary>
        /// OpChangeGroups takes groups to remove, then groups to add; null leaves that side
        /// unchanged.
        /// </summary>
        public void StartListeningToGroup(byte groupId) => voiceClient.Client.OpChangeGroups(null, new[] { groupId });

        public void StopListeningToGroup(byte groupId) => voiceClient.Client.OpChangeGroups(new[] { groupId }, null);

        /// <summary>Takes the lowest group of the voice room that nobody holds.</summary>
        public bool CreateVoiceGroup(out byte groupId)
        {
            // groupId stays 0 on failure; 0 is the all-players group and is never handed out.
            groupId = 0;
            Room room = voiceClient.Client.CurrentRoom;
            // The int counter reaches 256 and ends the loop, where a byte counter would wrap. For
            // example, with voiceGroup1 and voiceGroup2 taken the result is 3; with no room the
            // method returns false at once.
            for (int id = 1; room != null && id <= byte.MaxValue; id++)
            {
                if (!room.CustomProperties.ContainsKey(VoiceGroupKeyPrefix + id))
                {
                    groupId = (byte)id;
                    OccupyVoiceGroup(groupId);
                    return true;
                }
            }
            return false;
        }

        public void RemoveVoiceGroup(byte groupId)
        {
            occupiedVoiceGroups.Remove(groupId);
            // A null value deletes the room property in Photon, which frees the id for
            // CreateVoiceGroup.
            voiceClient.Client.CurrentRoom?.SetCustomProperties(new Hashtable { [VoiceGroupKeyPrefix + groupId] = null });
        }

        public void OccupyVoiceGroup(byte groupId)
        {
            occupiedVoiceGroups.Add(groupId);
            voiceClient.Client.CurrentRoom?.SetCustomProperties(new Hashtable { [VoiceGroupKeyPrefix + groupId] = localPlayerId });
        }

        public void ReleaseOccupiedVoiceGroups()
        {
            // Iterates a copy because RemoveVoiceGroup removes from the list being walked.
            foreach (byte groupId in occupiedVoiceGroups.ToArray())
            {
                RemoveVoiceGroup(groupId);
            }
        }

        public void MuteLocalPlayer(bool isMute)
        {
            this.isMute = isMute;
            // Both conditions are needed, so unmuting after StopSpeakingToAll keeps the microphone
            // silent until speaking starts again.
            recorder.TransmitEnabled = isSpeaking && !isMute;
        }

        public bool IsLocalPlayerMute() => isMute;

        private void SetSpeaking(bool isSpeaking)
        {
            this.isSpeaking = isSpeaking;
            recorder.TransmitEnabled = isSpeaking && !isMute;
        }

        public void DeafenLocalPlayer(bool isDeafen)
        {
            this.isDeafen = isDeafen;
            foreach (Speaker speaker in Speakers())
            {
                // A locally muted player stays silent after undeafening.
                speaker.GetComponent<AudioSource>().mute = isDeafen || locallyMutedPlayers.Contains(speaker.Actor.UserId);
            }
        }

        public bool IsLocalPlayerDeafening() => isDeafen;

        public void LocallyMuteRemotePlayer(string playerId, bool isMute)
        {
            if (isMute)
            {
                locallyMutedPlayers.Add(playerId);
            }
            else
            {
                locallyMutedPlayers.Remove(playerId);
            }
            AudioSource audioSource = GetOtherPlayerAudioSource(playerId);
            if (audioSource != null)
            {
                // isMute matches the set just updated, so the result equals what OnSpeakerLinked
                // would compute.
                audioSource.mute = isDeafen || isMute;
            }
        }

        public void SetOthersVoiceChatVolume(string playerId, float volume)
        {
            // Stored first so a speaker linked later also gets the volume.
            playerVolumes[playerId] = volume;
            AudioSource audioSource = GetOtherPlayerAudioSource(playerId);
            if (audioSource != null)
            {
                audioSource.volume = volume;
            }
        }

        // Remote voices
        public AudioSource GetOtherPlayerAudioSource(string playerId)
        {
            Speaker speaker = FindSpeaker(playerId);
            return speaker != null ? speaker.GetComponent<AudioSource>() : null;
        }

        public SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId)
        {
            AudioSource audioSource = GetOtherPlayerAudioSource(playerId);
            // Null when the player has no linked speaker, so callers must check it.
            return audioSource != null ? new SessionAudioInfo { playerId = playerId, audioSource = audioSource } : null;
        }

        /// <summary>Keeps the player's voice object when they leave: it moves out of the voice client, which drops its speakers.</summary>
        public void KeepOtherPlayerVoiceObject(string playerId)
        {
            // worldPositionStays true keeps the object where it is in the scene while it changes
            // parent.
            FindSpeaker(playerId)?.transform.SetParent(transform, true);
        }

        public void RestartOtherSpeakers()
        {
            foreach (Speaker speaker in Speakers())
            {
                AudioSource audioSource = speaker.GetComponent<AudioSource>();
                // Stop followed by Play restarts playback of each remote AudioSource.
                audioSource.Stop();
                audioSource.Play();
            }
        }

        /// <summary>
        /// A later call for the same player replaces the earlier target.
        /// </summary>
        public void StartSpatialTrackObject(string playerId, GameObject targetObj) => trackedObjects[playerId] = targetObj;

        public void StopSpatialTrackObject(string playerId, GameObject targetObj)
        {
            // Removes only while the given object is still the tracked one.
            if (trackedObjects.TryGetValue(playerId, out GameObject tracked) && tracked == targetObj)
            {
                trackedObjects.Remove(playerId);
            }
        }

        public void RegisterPlayerAudioObject(string playerId, GameObject audioObj)
        {
            // worldPositionStays false keeps the speaker's local position, so it sits at that
            // offset from audioObj.
            FindSpeaker(playerId)?.transform.SetParent(audioObj.transform, false);
        }

        public void SetSpatialize(bool isEnable)
        {
            // Stored so speakers linked later get the same blend.
            isSpatialize = isEnable;
            foreach (Speaker speaker in Speakers())
            {
                speaker.GetComponent<AudioSource>().spatialBlend = isEnable ? 1f : 0f;
            }
        }

        public bool GetSpatialize() => isSpatialize;

        public void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, AudioSource audioSourceSetting, bool ignoreDirection)
        {
            AudioSource audioSource = GetOtherPlayerAudioSource(playerId);
            if (audioSource != null)
            {
                // Example: ignoreDistance true with ignoreDirection false still copies the
                // setting's blend; only both true force 2D. The volume is not stored in
                // playerVolumes, so a newly linked speaker gets the stored volume instead.
                audioSource.spatialBlend = ignoreDistance && ignoreDirection ? 0f : audioSourceSetting.spatialBlend;
                audioSource.volume = audioSourceSetting.volume;
            }
        }

        // Room
        public void SetRoomProperties(Dictionary<string, object> properties)
        {
            // Copied into a Photon Hashtable, where a null value deletes that key from the room.
            Hashtable props = new Hashtable();
            foreach (KeyValuePair<string, object> property in properties)
            {
                props[property.Key] = property.Value;
            }
            voiceClient.Client.CurrentRoom?.SetCustomProperties(props);
        }

        public Dictionary<string, object> GetRoomProperties()
        {
            Room room = voiceClient.Client.CurrentRoom;
            // Room keys are cast to string, and with no room the result is an empty dictionary,
            // not null.
            return room == null ? new Dictionary<string, object>() : room.CustomProperties.ToDictionary(p => (string)p.Key, p => p.Value);
        }
    }
}
