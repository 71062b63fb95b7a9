/*
 * Defines live-caption event payloads for creating and destroying the caption UI and its option
 * menu, announcing when that UI opens or closes, and reporting a transcription state with user and
 * start time.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.LiveCaption
{
    /// <summary>
    /// Defaults to Hand.RIGHT when no hand is given.
    /// </summary>
    public class CreateLiveCaptionEvent
    {
        public readonly Hand targetHand = Hand.RIGHT;

        public CreateLiveCaptionEvent(Hand targetHand = Hand.RIGHT)
        {
            this.targetHand = targetHand;
        }
    }

    public class DestroyLiveCaptionEvent
    {
        public DestroyLiveCaptionEvent() { }
    }

    public class DestroyLiveCaptionOptionMenuEvent
    {
        public readonly Hand menuSelectedHand;

        public DestroyLiveCaptionOptionMenuEvent(Hand menuSelectedHand)
        {
            this.menuSelectedHand = menuSelectedHand;
        }
    }

    public class LiveCaptionUiClosedEvent
    {
        public LiveCaptionUiClosedEvent() { }
    }

    /// <summary>
    /// Carries the opened UI GameObject. The closed event above carries nothing, so a receiver that
    /// needs the object must keep it from this event.
    /// </summary>
    public class LiveCaptionUiOpenedEvent
    {
        public readonly GameObject liveCaptionUiObject;

        public LiveCaptionUiOpenedEvent(GameObject theUi)
        {
            liveCaptionUiObject = theUi;
        }
    }

    /// <summary>
    /// Holds the start time as a long with no unit conversion, exactly as the caller passed it.
    /// </summary>
    public class TranscribeStateUpdateEvent
    {
        public readonly string userId;
        public readonly string userName;
        public readonly long startTime;

        public TranscribeStateUpdateEvent(string userId, string userName, long startTime)
        {
            this.userId = userId;
            this.userName = userName;
            this.startTime = startTime;
        }
    }
}
