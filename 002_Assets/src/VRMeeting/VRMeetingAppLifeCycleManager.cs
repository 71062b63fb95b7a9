using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Runs what the app's parts register for its quit, in the order of their priority.
    /// </summary>
    public class VRMeetingAppLifeCycleManager : MonoBehaviour
    {
        public static VRMeetingAppLifeCycleManager instance;

        private readonly List<KeyValuePair<VRMeetingAppLifeCyclePriority, Action>> quitCallbacks = new List<KeyValuePair<VRMeetingAppLifeCyclePriority, Action>>();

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

        public void RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.Add(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action>(priority, callback));
        }

        public void UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.Remove(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action>(priority, callback));
        }

        private void OnApplicationQuit()
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationQuit] callbacks: " + quitCallbacks.Count);
            foreach (KeyValuePair<VRMeetingAppLifeCyclePriority, Action> callback in quitCallbacks.OrderBy(c => c.Key).ToArray())
            {
                callback.Value();
            }
        }
    }
}
