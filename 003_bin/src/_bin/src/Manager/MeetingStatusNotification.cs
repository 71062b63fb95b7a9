/*
 * JSON payload pairing a MeetingStatus with the reason it changed; Newtonsoft writes enums as
 * numbers by default, so STOPPED with SESSION_EXPIRED serializes as status 2 and reason 1.
 */
using System;
using Newtonsoft.Json;

namespace BRARIBEX.Speech
{
    [Serializable]
    public class MeetingStatusNotification
    {
        private MeetingStatus _status;
        private MeetingStatusChangedReason _reason;

        [JsonProperty(PropertyName = "status")]
        public MeetingStatus status
        {
            get { return _status; }
            set { _status = value; }
        }

        [JsonProperty(PropertyName = "reason")]
        public MeetingStatusChangedReason reason
        {
            get { return _reason; }
            set { _reason = value; }
        }
    }

}
