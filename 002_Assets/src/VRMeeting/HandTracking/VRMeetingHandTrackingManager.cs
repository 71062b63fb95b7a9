/*
 * Each frame reads both tracked hands' gesture names and palm directions and passes them, with the
 * frame's time step, to every registered gesture checker. The most recent instance to wake becomes
 * the static instance. On destroy it clears that reference only if it still holds it, so a newer
 * manager keeps its place.
 */
using System;
using System.Collections.Generic;
using CommonComponent.HandTracking;
using HandTrackingRuntime;
using UnityEngine;

namespace VRMeeting.HandTracking
{
    /// <summary>
    /// Reads the tracked hands each frame and hands their gestures to the registered gesture checkers.
    /// </summary>
    public class VRMeetingHandTrackingManager : MonoBehaviour
    {
        public static VRMeetingHandTrackingManager instance;

        private readonly List<GestureChecker> gestureCheckers = new List<GestureChecker>();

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

        public void RegisterGestureChecker(GestureChecker checker)
        {
            gestureCheckers.Add(checker);
        }

        public void UnregisterGestureChecker(GestureChecker checker)
        {
            gestureCheckers.Remove(checker);
        }

        private void Update()
        {
            GestureType left = TrackedGesture(false);
            GestureType right = TrackedGesture(true);
            GestureChecker.HandOrientation leftOrientation = TrackedHands.IsPalmOutward(false) ? GestureChecker.HandOrientation.Outward : GestureChecker.HandOrientation.Inward;
            GestureChecker.HandOrientation rightOrientation = TrackedHands.IsPalmOutward(true) ? GestureChecker.HandOrientation.Outward : GestureChecker.HandOrientation.Inward;
            // A copy of the list is iterated, so a checker may register or unregister checkers
            // inside Check without breaking the loop. Such a change takes effect on the next
            // frame.
            foreach (GestureChecker checker in gestureCheckers.ToArray())
            {
                checker.Check(left, leftOrientation, right, rightOrientation, Time.deltaTime);
            }
        }

        private static GestureType TrackedGesture(bool isRightHand)
        {
            GestureType gesture;
            // A gesture name that matches no GestureType member gives None instead of throwing.
            return Enum.TryParse(TrackedHands.Gesture(isRightHand), out gesture) ? gesture : GestureType.None;
        }
    }
}
