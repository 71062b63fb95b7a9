using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Hands the app's pause and quit to the parts that registered for them, in the order of their priority.
    /// </summary>
    public class VRMeetingAppLifeCycleManager : MonoBehaviour
    {
        public static VRMeetingAppLifeCycleManager instance;

        private readonly SortedDictionary<VRMeetingAppLifeCyclePriority, Action<bool>> pauseCallbacks = new SortedDictionary<VRMeetingAppLifeCyclePriority, Action<bool>>();
        private readonly SortedDictionary<VRMeetingAppLifeCyclePriority, Action> quitCallbacks = new SortedDictionary<VRMeetingAppLifeCyclePriority, Action>();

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

        public void RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Action<bool> callback)
        {
            pauseCallbacks.TryGetValue(priority, out Action<bool> callbacks);
            pauseCallbacks[priority] = callbacks - callback + callback;
        }

        public void UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Action<bool> callback)
        {
            if (pauseCallbacks.TryGetValue(priority, out Action<bool> callbacks))
            {
                pauseCallbacks[priority] = callbacks - callback;
            }
        }

        public void RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.TryGetValue(priority, out Action callbacks);
            quitCallbacks[priority] = callbacks - callback + callback;
        }

        public void UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            if (quitCallbacks.TryGetValue(priority, out Action callbacks))
            {
                quitCallbacks[priority] = callbacks - callback;
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationPause] " + pauseStatus);
            foreach (Action<bool> callbacks in new List<Action<bool>>(pauseCallbacks.Values))
            {
                callbacks?.Invoke(pauseStatus);
            }
        }

        private void OnApplicationQuit()
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationQuit]");
            foreach (Action callbacks in new List<Action>(quitCallbacks.Values))
            {
                callbacks?.Invoke();
            }
        }
    }
}
