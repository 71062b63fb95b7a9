/*
 * Defines log-management events: start and stop voice-log recording, start uploading the current
 * log, the upload result with its number and room, an upload status with an error code, and the
 * upload-log menu's state. All fields are readonly and set by the constructors.
 */
using UnityEngine;

namespace VRMeeting.Events.Log
{
    /// <summary>
    /// Has the same two fields as TelemetryLogUploadedEvent below, but is a separate type.
    /// </summary>
    public class LogUploadedEvent
    {
        public readonly int ticketNumber;
        public readonly string roomId;

        public LogUploadedEvent(int ticketNumber, string roomId)
        {
            this.ticketNumber = ticketNumber;
            this.roomId = roomId;
        }
    }

    /// <summary>
    /// Pairs the same int number used by LogUploadedEvent with an UploadLogErrorCode from
    /// LogManager, letting a receiver tie a status to an upload by that number.
    /// </summary>
    public class LogUploadedStatusEvent
    {
        public readonly int ticketNumber;
        public readonly CommonComponent.LogManager.LogManager.UploadLogErrorCode errorCode;

        public LogUploadedStatusEvent(int ticketNumber, CommonComponent.LogManager.LogManager.UploadLogErrorCode errorCode)
        {
            this.ticketNumber = ticketNumber;
            this.errorCode = errorCode;
        }
    }

    public class StartRecordingVoiceLogEvent
    {
        public StartRecordingVoiceLogEvent() { }
    }

    public class StartUploadingCurrentLogEvent
    {
        public StartUploadingCurrentLogEvent() { }
    }

    public class StopRecordingVoiceLogEvent
    {
        public StopRecordingVoiceLogEvent() { }
    }

    public class TelemetryLogUploadedEvent
    {
        public readonly int ticketNumber;
        public readonly string roomId;

        public TelemetryLogUploadedEvent(int ticketNumber, string roomId)
        {
            this.ticketNumber = ticketNumber;
            this.roomId = roomId;
        }
    }

    public class UploadLogMenuOpenedEvent
    {
        public readonly bool isViewerMode;

        public UploadLogMenuOpenedEvent(bool isViewerMode)
        {
            this.isViewerMode = isViewerMode;
        }
    }

    /// <summary>
    /// Carries the menu GameObject with a visibility flag, the same shape as
    /// MinimapPanelVisibleEvent.
    /// </summary>
    public class UploadLogMenuVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public UploadLogMenuVisibleEvent(GameObject theObject, bool isVisible)
        {
            uiObject = theObject;
            this.isVisible = isVisible;
        }
    }
}
