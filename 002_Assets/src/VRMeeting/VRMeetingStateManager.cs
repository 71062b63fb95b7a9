/*
 * Tracks the current state id, starting at States.Initial, and updates it whenever a
 * StateToChangeEvent arrives on the EventBus while the component is enabled. Start also fires a
 * change to Initial, so listeners hear an opening transition even though the stored id is already
 * Initial.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.SessionState;

namespace VRMeeting
{
    /// <summary>
    /// The app's state (VRMeeting.SessionState.States): it starts in Initial and moves on each StateToChangeEvent.
    /// </summary>
    public class VRMeetingStateManager : MonoBehaviour
    {
        public static VRMeetingStateManager instance;

        /// <summary>
        /// The id is stored as an int because the event carries one; casting to States is only for
        /// the log.
        /// </summary>
        private int curStateId = (int)States.Initial;

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<StateToChangeEvent>(OnStateToChange);
        }

        private void Start()
        {
            // OnEnable runs before Start, so this component is already subscribed and receives its
            // own opening event, logged as Initial -> Initial.
            EventBus.TriggerEvent(new StateToChangeEvent(States.Initial));
        }

        /// <summary>
        /// While the component is disabled, changes are missed and curStateId keeps its old value.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<StateToChangeEvent>(OnStateToChange);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public int GetCurStateId()
        {
            return curStateId;
        }

        private void OnStateToChange(StateToChangeEvent theEvent)
        {
            Debug.Log("[VRMeetingStateManager][OnStateToChange] " + (States)curStateId + " -> " + (States)theEvent.stateToTransit);
            curStateId = theEvent.stateToTransit;
        }
    }
}
