using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>The transform bar of a content window in viewer (non-VR) mode: a move/rotate/scale gizmo on the window.</summary>
    public class ContentWindowGizmoControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject gizmo;

        public Transform TargetTransform { get; set; }

        public void SetGizmoActive(bool inActive)
        {
            if (null != gizmo)
            {
                gizmo.SetActive(inActive);
            }
        }
    }
}
