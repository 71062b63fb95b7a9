// Stand-in for the headset's hand-tracking runtime: the gesture each tracked hand holds and which way its palm faces.
using System.Collections.Generic;

namespace HandTrackingRuntime
{
    /// <summary>What the tracked hands hold now; a test holds a gesture and lets it go.</summary>
    public static class TrackedHands
    {
        private static readonly Dictionary<bool, KeyValuePair<string, bool>> s_Held = new Dictionary<bool, KeyValuePair<string, bool>>();

        public static void Hold(bool isRightHand, string gesture, bool isPalmOutward)
        {
            s_Held[isRightHand] = new KeyValuePair<string, bool>(gesture, isPalmOutward);
        }

        public static void Release(bool isRightHand)
        {
            s_Held.Remove(isRightHand);
        }

        /// <summary>The gesture the hand holds ("" when none is tracked).</summary>
        public static string Gesture(bool isRightHand)
        {
            return s_Held.TryGetValue(isRightHand, out KeyValuePair<string, bool> held) ? held.Key : "";
        }

        public static bool IsPalmOutward(bool isRightHand)
        {
            return s_Held.TryGetValue(isRightHand, out KeyValuePair<string, bool> held) && held.Value;
        }
    }
}
