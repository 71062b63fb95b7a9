using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Where mirrored laser-pen cursors are shown.
    /// </summary>
    public class MirrorCursorDisplayGroup : MonoBehaviour
    {
        /// <summary>
        /// The surfaces a group can sit on. Only the big screen exists.
        /// </summary>
        public enum DisplayGroupTag
        {
            BigScreen
        }
    }
}
