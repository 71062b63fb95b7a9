using CommonComponent;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// A custom scene's area trigger: when the user's head comes within triggerRadius of it (on the floor plane) it sets
    /// off the reactions and timelines once; it can fire again after the user has gone beyond resetRadius.
    /// </summary>
    public class AreaTriggerController : InteractTriggerBase
    {
        [SerializeField] private float triggerRadius;
        [SerializeField] private float resetRadius;

        private bool isInit = false;
        private bool isInside = false;

        public void SetRadius(float trigger, float reset)
        {
            triggerRadius = trigger;
            resetRadius = reset;
        }

        public void SetInit()
        {
            isInit = true;
        }

        private void Update()
        {
            if (!isInit)
            {
                return;
            }
            Vector3 offset = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - transform.position;
            offset.y = 0f;
            if (!isInside && offset.magnitude <= triggerRadius)
            {
                isInside = true;
                Trigger();
            }
            else if (isInside && offset.magnitude > resetRadius)
            {
                isInside = false;
            }
        }
    }
}
