/*
 * Defines caption and meeting-transcription event payloads. Each is a small class whose public
 * fields are readonly and filled once by its constructor, so a receiver can read the values but
 * cannot reassign them. Several classes carry no data and signal only by their type. Events about
 * other players pair a uid string with the new value. The meeting start and stop events carry an
 * owner list that is null when the caller passes nothing.
 */
using System.Collections.Generic;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.Events.Caption
{
    public class CaptionAvailableStateUpdateEvent
    {
        public CaptionAvailableStateUpdateEvent() { }
    }

    public class CaptionEditPositionEvent
    {
        public CaptionEditPositionEvent() { }
    }

    /// <summary>
    /// Both flags default to false, so the parameterless form describes an update caused by neither
    /// joining nor leaving a room; nothing here stops both being true at once.
    /// </summary>
    public class CaptionMeetingStateUpdateEvent
    {
        public readonly bool triggeredByJoinRoom = false;
        public readonly bool triggeredByLeaveRoom = false;

        public CaptionMeetingStateUpdateEvent(bool triggeredByJoinRoom = false, bool triggeredByLeaveRoom = false)
        {
            this.triggeredByJoinRoom = triggeredByJoinRoom;
            this.triggeredByLeaveRoom = triggeredByLeaveRoom;
        }
    }

    public class CaptionOtherPlayerCaptionLanguageUpdateEvent
    {
        public readonly string uid;
        /// <summary>
        /// Stored as a plain int, unlike the CaptionLanguageCode that CaptionSelectLanguageEvent
        /// carries.
        /// </summary>
        public readonly int captionLanguage;

        public CaptionOtherPlayerCaptionLanguageUpdateEvent(string uid, int captionLanguage)
        {
            this.uid = uid;
            this.captionLanguage = captionLanguage;
        }
    }

    public class CaptionOtherPlayerIsCaptionStartedUpdateEvent
    {
        public readonly string uid;
        public readonly bool isCaptionStarted;

        public CaptionOtherPlayerIsCaptionStartedUpdateEvent(string uid, bool isCaptionStarted)
        {
            this.uid = uid;
            this.isCaptionStarted = isCaptionStarted;
        }
    }

    public class CaptionSelectLanguageEvent
    {
        public readonly CaptionLanguageCode captionLanguageCode;

        public CaptionSelectLanguageEvent(CaptionLanguageCode inLang)
        {
            captionLanguageCode = inLang;
        }
    }

    public class CaptionStartMeetingEvent
    {
        /// <summary>
        /// Null when the event is built without an argument. The caller's list reference is kept as
        /// passed, not copied, so later changes the sender makes to that list show through this
        /// field.
        /// </summary>
        public readonly List<TalratixOwnerInfoBasic> talratixOwners;

        public CaptionStartMeetingEvent(List<TalratixOwnerInfoBasic> talratixOwners = null)
        {
            this.talratixOwners = talratixOwners;
        }
    }

    public class CaptionStartSTSEvent
    {
        public CaptionStartSTSEvent() { }
    }

    public class CaptionStopMeetingEvent
    {
        /// <summary>
        /// Follows the same rule as the start event: null when omitted, and the caller's list is
        /// stored by reference.
        /// </summary>
        public readonly List<TalratixOwnerInfoBasic> talratixOwners;

        public CaptionStopMeetingEvent(List<TalratixOwnerInfoBasic> talratixOwners = null)
        {
            this.talratixOwners = talratixOwners;
        }
    }

    public class CaptionStopSTSEvent
    {
        public CaptionStopSTSEvent() { }
    }

    public class CaptionSTSMuteSourceEvent
    {
        public readonly bool isMuteSource;

        public CaptionSTSMuteSourceEvent(bool isMuteSource)
        {
            this.isMuteSource = isMuteSource;
        }
    }

    public class MeetingAvailableStateUpdateEvent
    {
        public MeetingAvailableStateUpdateEvent() { }
    }

    public class OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent
    {
        public readonly string uid;
        public readonly bool isCaptionOrMeetingAvailable;

        public OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent(string uid, bool isCaptionOrMeetingAvailable)
        {
            this.uid = uid;
            this.isCaptionOrMeetingAvailable = isCaptionOrMeetingAvailable;
        }
    }
}
