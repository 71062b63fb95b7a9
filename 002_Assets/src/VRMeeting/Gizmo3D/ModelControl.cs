using UnityEngine;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// The control of a placed 3D model: the scale it was shared at (its members come with the files that use them).
    /// </summary>
    public class ModelControl : MonoBehaviour
    {
        public void SetInitScale(Vector3 inScale)
        {
            transform.localScale = inScale;
        }
    }
}
