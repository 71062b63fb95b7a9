using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    /// <summary>Places menus in front of the player.</summary>
    public class VRMeetingFrontMenuManager : MonoBehaviour
    {
        public static VRMeetingFrontMenuManager instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>The point at that distance in front of the player's head, level with it.</summary>
        public Vector3 GetCurrentInFrontOfPlayerPosition(float distance)
        {
            return CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position + MenuUtil.GetPlayerFrontRelativePosition(distance);
        }
    }
}
