/*
 * Carries which hand changed and whether its palm is flipped, as readonly values fixed at
 * construction.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.HandTracking
{
    public class HandTrackingPalmFlipEvent
    {
        public readonly Hand handId;
        public readonly bool isPalmFlip;

        public HandTrackingPalmFlipEvent(Hand handId, bool isPalmFlip)
        {
            this.handId = handId;
            this.isPalmFlip = isPalmFlip;
        }
    }
}
