using System.Collections;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    /// <summary>Places menus in front of the player, at once or once they have opened.</summary>
    public class VRMeetingFrontMenuManager : MonoBehaviour
    {
        public static VRMeetingFrontMenuManager instance;

        [SerializeField] private float menuDistance = 1f;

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

        /// <summary>The point at that distance in front of the player's head, level with it.</summary>
        public Vector3 GetCurrentInFrontOfPlayerPosition(float distance)
        {
            return CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position + MenuUtil.GetPlayerFrontRelativePosition(distance);
        }

        /// <summary>Moves the menu in front of the headset after the delay (seconds; at least the next frame).</summary>
        public void MoveInFrontOfPlayerWithDelay(Transform menu, float delay = 0f)
        {
            StartCoroutine(MoveInFrontOfPlayer(menu, delay));
        }

        private IEnumerator MoveInFrontOfPlayer(Transform menu, float delay)
        {
            yield return delay > 0f ? new WaitForSeconds(delay) : null;
            if (menu != null)
            {
                MenuUtil.MoveInFrontOfPlayer(menu, menuDistance);
            }
        }
    }
}
