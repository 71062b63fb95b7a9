using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>The order in which the registered parts hear that the app quits (lowest first).</summary>
    public enum VRMeetingAppLifeCyclePriority
    {
        NoteDevice
    }

    /// <summary>
    /// Tells the registered parts, in priority order, that the app quits.
    /// </summary>
    public class VRMeetingAppLifeCycleManager : MonoBehaviour
    {
        private static VRMeetingAppLifeCycleManager appLifeCycleManager;
        private readonly SortedDictionary<VRMeetingAppLifeCyclePriority, Action> quitCallbacks = new SortedDictionary<VRMeetingAppLifeCyclePriority, Action>();

        public static VRMeetingAppLifeCycleManager instance
        {
            get
            {
                if (!appLifeCycleManager)
                {
                    appLifeCycleManager = FindObjectOfType<VRMeetingAppLifeCycleManager>();
                }
                return appLifeCycleManager;
            }
        }

        public void RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.TryGetValue(priority, out Action current);
            quitCallbacks[priority] = current + callback;
        }

        public void UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            if (quitCallbacks.TryGetValue(priority, out Action current))
            {
                quitCallbacks[priority] = current - callback;
            }
        }

        private void OnApplicationQuit()
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationQuit]");
            foreach (Action callback in new List<Action>(quitCallbacks.Values))
            {
                callback?.Invoke();
            }
        }
    }
}
