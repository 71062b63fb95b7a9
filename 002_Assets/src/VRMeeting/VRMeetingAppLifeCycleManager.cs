/*
 * Components register pause or quit callbacks with a priority. Unity's OnApplicationPause and
 * OnApplicationQuit then call every registered callback in ascending priority, which follows the
 * enum's declaration order. Unregistering removes the matching priority and delegate pair, so it
 * needs the same priority and the same delegate used to register.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Hands the app's pause and quit to the parts that registered for them, in the order of their priority.
    /// </summary>
    public class VRMeetingAppLifeCycleManager : MonoBehaviour
    {
        public static VRMeetingAppLifeCycleManager instance;

        /// <summary>
        /// Duplicates are allowed. Registering the same pair twice makes it run twice, and one
        /// unregister removes only one copy.
        /// </summary>
        private readonly List<KeyValuePair<VRMeetingAppLifeCyclePriority, Action<bool>>> pauseCallbacks = new List<KeyValuePair<VRMeetingAppLifeCyclePriority, Action<bool>>>();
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

        public void RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Action<bool> callback)
        {
            pauseCallbacks.Add(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action<bool>>(priority, callback));
        }

        public void UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority priority, Action<bool> callback)
        {
            // A lambda written anew at the unregister site is a different delegate and is not
            // removed. Keep the delegate that was registered.
            pauseCallbacks.Remove(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action<bool>>(priority, callback));
        }

        public void RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.Add(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action>(priority, callback));
        }

        public void UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority priority, Action callback)
        {
            quitCallbacks.Remove(new KeyValuePair<VRMeetingAppLifeCyclePriority, Action>(priority, callback));
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationPause] " + pauseStatus + ", callbacks: " + pauseCallbacks.Count);
            // OrderBy is stable, so callbacks of equal priority run in registration order. ToArray
            // takes a snapshot, so a callback may unregister itself during the loop. For example,
            // if TelemetryManager registers before CaptionManager, CaptionManager still runs
            // first.
            foreach (KeyValuePair<VRMeetingAppLifeCyclePriority, Action<bool>> callback in pauseCallbacks.OrderBy(c => c.Key).ToArray())
            {
                // An exception here stops the callbacks after it.
                callback.Value(pauseStatus);
            }
        }

        private void OnApplicationQuit()
        {
            Debug.Log("[VRMeetingAppLifeCycleManager][OnApplicationQuit] callbacks: " + quitCallbacks.Count);
            // Same ordering and snapshot as for pause.
            foreach (KeyValuePair<VRMeetingAppLifeCyclePriority, Action> callback in quitCallbacks.OrderBy(c => c.Key).ToArray())
            {
                callback.Value();
            }
        }
    }
}
