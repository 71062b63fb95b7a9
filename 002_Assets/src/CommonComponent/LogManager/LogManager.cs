using System;
using System.Text;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.Log;

namespace CommonComponent.LogManager
{
    /// <summary>
    /// The app's log of this run (every Debug message since it started), uploaded on request to the web service, which
    /// files it under a support ticket; the ticket (or why the upload failed) is raised as LogUploadedStatusEvent.
    /// </summary>
    public class LogManager : MonoBehaviour
    {
        public enum UploadLogErrorCode
        {
            Successful,
            UploadFailed
        }

        [Serializable]
        private class UploadAnswer
        {
            public int ticketNumber;
        }

        public static LogManager instance;

        private readonly StringBuilder currentLog = new StringBuilder();

        private void Awake()
        {
            instance = this;
            Application.logMessageReceived += OnLogMessageReceived;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= OnLogMessageReceived;
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnLogMessageReceived(string message, string stackTrace, LogType type)
        {
            lock (currentLog)
            {
                currentLog.Append(type).Append(": ").AppendLine(message);
            }
        }

        /// <summary>Uploads the log so far; with notifyStatus its ticket or failure is raised.</summary>
        public void UploadCurrentLog(bool notifyStatus)
        {
            LogUploadData data = new LogUploadData
            {
                userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData?.roomId
            };
            lock (currentLog)
            {
                data.log = currentLog.ToString();
            }
            Debug.Log("[LogManager][UploadCurrentLog] " + data.log.Length + " characters");
            new VrMeetingWebServiceHelper().UploadLogRequest(data, json =>
            {
                int ticketNumber = JsonUtility.FromJson<UploadAnswer>(json).ticketNumber;
                Debug.Log("[LogManager][UploadCurrentLog] ticket " + ticketNumber);
                if (notifyStatus)
                {
                    EventBus.TriggerEvent(new LogUploadedStatusEvent(ticketNumber, UploadLogErrorCode.Successful));
                }
            }, error =>
            {
                if (notifyStatus)
                {
                    EventBus.TriggerEvent(new LogUploadedStatusEvent(0, UploadLogErrorCode.UploadFailed));
                }
            });
        }
    }
}
