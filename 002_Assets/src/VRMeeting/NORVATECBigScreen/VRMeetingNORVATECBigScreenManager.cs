/*
 * Keeps a scene-wide singleton that answers questions about the room's big screens. Every query
 * scans the scene with FindObjectsOfType, so results reflect the screens and windows that exist at
 * the moment of the call. A window counts as standing on a screen only when its position, rotation
 * and local scale all equal the screen slot's values.
 */
using System;
using UnityEngine;
using VRMeeting.NORVATEC.UI;

namespace VRMeeting.NORVATECBigScreen
{
    /// <summary>The room's big screens (by index) and whether a window stands on one (its place and size).</summary>
    public class VRMeetingNORVATECBigScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy only while it still points to this manager, so
        /// destroying an older manager does not clear a newer one.
        /// </summary>
        public static VRMeetingNORVATECBigScreenManager instance;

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

        public int GetBigScreenNumber()
        {
            // This counts screen controllers and does not check their indices, so the count need
            // not equal the highest index plus one.
            return FindObjectsOfType<NORVATECBigScreenController>().Length;
        }

        public Transform GetBigScreenSlotTransform(int inIndex)
        {
            // If several screens share an index, the first one in the array wins. If none matches,
            // the result is null.
            NORVATECBigScreenController tempScreen = Array.Find(FindObjectsOfType<NORVATECBigScreenController>(), s => s.ScreenIndex == inIndex);
            return null != tempScreen ? tempScreen.transform : null;
        }

        /// <summary>Whether a window of the UI stands on the screen.</summary>
        public bool IsBigScreenSharing(int inIndex)
        {
            Transform tempSlot = GetBigScreenSlotTransform(inIndex);
            // A missing slot returns false without scanning any windows.
            return null != tempSlot && Array.Exists(FindObjectsOfType<NORVATECUiStackObj>(),
                w => IsTransformMatch(tempSlot, w.transform.position, w.transform.rotation.eulerAngles, w.transform.localScale));
        }

        public bool IsTransformMatchAnyBigScreen(Vector3 inPos, Vector3 inEulerAngles, Vector3 inScale)
        {
            return Array.Exists(FindObjectsOfType<NORVATECBigScreenController>(),
                s => IsTransformMatch(s.transform, inPos, inEulerAngles, inScale));
        }

        private static bool IsTransformMatch(Transform inSlot, Vector3 inPos, Vector3 inEulerAngles, Vector3 inScale)
        {
            // Unity's Vector3 equality is approximate, so tiny float differences still match. Only
            // local scales are compared, so a parent's scale is not taken into account.
            return inSlot.position == inPos && inSlot.rotation.eulerAngles == inEulerAngles && inSlot.localScale == inScale;
        }
    }
}
