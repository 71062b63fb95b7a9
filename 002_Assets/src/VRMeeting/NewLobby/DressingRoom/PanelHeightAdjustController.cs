using CommonComponent;
using UnityEngine;

namespace VRMeeting.NewLobby.DressingRoom
{
    /// <summary>
    /// While enabled (during calibration), keeps the panel it is on at the headset's height, so that it follows the user
    /// standing up or sitting down.
    /// </summary>
    public class PanelHeightAdjustController : MonoBehaviour
    {
        [SerializeField] private float heightOffset;

        private void Update()
        {
            Vector3 position = transform.position;
            position.y = VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y + heightOffset;
            transform.position = position;
        }
    }
}
