using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace VRMeeting.Telemetry
{
    /// <summary>
    /// Sends the app's telemetry events to the web service's telemetry route: the sender, the event's name and its
    /// properties (with what the sender adds to each of its events).
    /// </summary>
    public abstract class TelemetryManager : MonoBehaviour
    {
        protected void SendEvent(string eventName, object properties = null)
        {
            JObject eventProperties = properties != null ? JObject.FromObject(properties) : new JObject();
            AddContext(eventProperties);
            TelemetryEventData data = new TelemetryEventData { source = GetType().Name, name = eventName, properties = eventProperties.ToString(Formatting.None) };
            Debug.Log("[" + data.source + "][SendEvent] " + eventName + " " + data.properties);
            new VrMeetingWebServiceHelper().SendTelemetryEventRequest(data, null,
                (string inErr) => Debug.LogError("[" + data.source + "][SendEvent] " + eventName + ": " + inErr));
        }

        /// <summary>What the sender adds to each of its events.</summary>
        protected virtual void AddContext(JObject eventProperties)
        {
        }
    }
}
