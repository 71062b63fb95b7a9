/*
 * Defines the voice backend that VoiceChatManager drives. It covers joining and leaving a voice
 * session tied to the multiplayer client, and paired Start/Stop registrations for session and
 * speaking events. It also covers the microphone and its audio processing, speaking and listening
 * by byte group ids, and local and per-player mutes. Remote voices get volume and spatial
 * placement, and shared room properties round it out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>A voice chat service as VoiceChatManager drives it: the session, the microphone, groups, mutes and spatial audio.</summary>
    public interface IVoiceChat
    {
        /// <summary>
        /// In PhotonVoiceChat, Native selects Photon's own capture, while Custom and Unknown both
        /// select Unity's microphone.
        /// </summary>
        public enum MicrophoneType
        {
            Unknown,
            Native,
            Custom
        }

        /// <summary>
        /// networkSolution is the client that NetworkManager.GetNetworkSolution hands out. In
        /// PhotonVoiceChat, a null or empty microphone name keeps the current microphone, and
        /// isEnableOtherPlayerSpeakingEvent gates the other-player speaking events.
        /// </summary>
        void ActivateVoice(object networkSolution, GameObject localPlayerObject, string localPlayerId, bool isEnableOtherPlayerSpeakingEvent, string microphone);

        void DeactivateVoice();

        void ConnectVoice();

        bool IsJoinedVoiceChatSession();

        void StartListeningToLocalPlayerJoinedSessionEvent(Action callback);

        void StopListeningToLocalPlayerJoinedSessionEvent(Action callback);

        /// <summary>
        /// The cause separates a requested leave from a drop or a failed join: in PhotonVoiceChat,
        /// None follows DeactivateVoice and DisconnectByServer covers the rest.
        /// </summary>
        void StartListeningToLocalPlayerDisconnectedEvent(Action<VoiceChatDisconnectedCause> callback);

        void StopListeningToLocalPlayerDisconnectedEvent(Action<VoiceChatDisconnectedCause> callback);

        void StartListeningToOtherPlayerJoinedSessionEvent(Action<string, SessionAudioInfo> callback);

        void StopListeningToOtherPlayerJoinedSessionEvent(Action<string, SessionAudioInfo> callback);

        void StartListeningToOtherPlayerLeftSessionEvent(Action<string> callback);

        void StopListeningToOtherPlayerLeftSessionEvent(Action<string> callback);

        void StartListeningToOtherPlayerStartedSpeakingEvent(Action<string, AudioSource> callback);

        void StopListeningToOtherPlayerStartedSpeakingEvent(Action<string, AudioSource> callback);

        void StartListeningToOtherPlayerStoppedSpeakingEvent(Action<string> callback);

        void StopListeningToOtherPlayerStoppedSpeakingEvent(Action<string> callback);

        void StartListeningToLocalPlayerStartedSpeakingEvent(Action callback);

        void StopListeningToLocalPlayerStartedSpeakingEvent(Action callback);

        void StartListeningToLocalPlayerStoppedSpeakingEvent(Action callback);

        void StopListeningToLocalPlayerStoppedSpeakingEvent(Action callback);

        /// <summary>
        /// forceRestart restarts capture only when recording is already on, so a new device takes
        /// effect at once.
        /// </summary>
        void SetMicrophone(MicrophoneType micType, bool forceRestart, string microphoneName);

        /// <summary>
        /// Shorthand for a Custom microphone with a forced restart.
        /// </summary>
        void SetMicrophone(string microphone);

        MicrophoneType GetMicrophoneType();

        void StartSpeakingToAll();

        void StopSpeakingToAll();

        /// <summary>
        /// In PhotonVoiceChat, one target group is spoken to at a time: a new group replaces the
        /// last one, and stopping a group that is not the current target does nothing.
        /// </summary>
        void StartSpeakingToGroup(byte groupId);

        void StopSpeakingToGroup(byte groupId);

        void StartListeningToGroup(byte groupId);

        void StopListeningToGroup(byte groupId);

        /// <summary>
        /// Returns false with groupId 0 when no room is joined or every id from 1 to 255 is taken.
        /// </summary>
        bool CreateVoiceGroup(out byte groupId);

        void RemoveVoiceGroup(byte groupId);

        void OccupyVoiceGroup(byte groupId);

        /// <summary>
        /// Frees each group this client claimed; DeactivateVoice calls it before disconnecting.
        /// </summary>
        void ReleaseOccupiedVoiceGroups();

        /// <summary>
        /// Mute is kept apart from speaking: the microphone transmits only while speaking is on and
        /// mute is off.
        /// </summary>
        void MuteLocalPlayer(bool isMute);

        bool IsLocalPlayerMute();

        /// <summary>
        /// While on, deafening silences every remote voice, whatever the per-player mutes say.
        /// </summary>
        void DeafenLocalPlayer(bool isDeafen);

        bool IsLocalPlayerDeafening();

        /// <summary>
        /// Affects only what this client hears.
        /// </summary>
        void LocallyMuteRemotePlayer(string playerId, bool isMute);

        void SetOthersVoiceChatVolume(string playerId, float volume);

        AudioSource GetOtherPlayerAudioSource(string playerId);

        SessionAudioInfo GetOtherPlayerSessionAudioInfo(string playerId);

        void KeepOtherPlayerVoiceObject(string playerId);

        void RestartOtherSpeakers();

        /// <summary>
        /// The player's remote voice follows targetObj's position each frame. Stopping needs the
        /// same object, so a stale stop cannot clear a newer target.
        /// </summary>
        void StartSpatialTrackObject(string playerId, GameObject targetObj);

        void StopSpatialTrackObject(string playerId, GameObject targetObj);

        void RegisterPlayerAudioObject(string playerId, GameObject audioObj);

        void SetSpatialize(bool isEnable);

        bool GetSpatialize();

        /// <summary>
        /// In PhotonVoiceChat, spatialBlend and volume are copied from audioSourceSetting, with the
        /// blend forced to 0 only when both distance and direction are ignored.
        /// </summary>
        void SetOtherPlayerSpatializeEffect(string playerId, bool ignoreDistance, AudioSource audioSourceSetting, bool ignoreDirection);

        void RestartAudioSource();

        /// <summary>
        /// Restarts capture and reports whether recording is enabled afterwards.
        /// </summary>
        bool ResetLocalAudio();

        void StartRecording();

        void StopRecording();

        void EnableAEC(bool enable);

        bool IsAECEnabled();

        void EnableNoiseSuppression(bool enable);

        bool IsNoiseSuppressionEnabled();

        void EnableAGC(bool enable);

        bool IsAGCEnabled();

        void EnableWebRtcDsp(bool enable);

        bool IsWebRtcDspEnabled();

        /// <summary>
        /// Sets echo cancellation, gain control and noise suppression in one call.
        /// </summary>
        void SetPhotonAudioProcessSetting(bool bAEC, bool bAGC, bool bNS);

        void SetVoiceDetectionThreshold(float threshold);

        float GetVoiceDetectionThreshold();

        /// <summary>
        /// In PhotonVoiceChat, properties go to the current voice room and are dropped when no room
        /// is joined.
        /// </summary>
        void SetRoomProperties(Dictionary<string, object> properties);

        Dictionary<string, object> GetRoomProperties();
    }
}
