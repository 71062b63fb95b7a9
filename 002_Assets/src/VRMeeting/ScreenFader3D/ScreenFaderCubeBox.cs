using CommonComponent;
using UnityEngine;

namespace VRMeeting.ScreenFader3D
{
    /// <summary>
    /// A box around the camera rig showing the loading logo on its inside: shown while a logo fade lasts.
    /// </summary>
    public class ScreenFaderCubeBox : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void UpdateToFollowCameraRig()
        {
            transform.position = VRSystem.instance.CameraRigRoot.transform.position;
            transform.rotation = VRSystem.instance.CameraRigRoot.transform.rotation;
        }
    }
}
