using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Where a layer beside the tablet holds its sub menus, and where they rest while closed.
    /// </summary>
    public class SubLayerLayoutData : MonoBehaviour
    {
        [SerializeField]
        private Vector3 inactivePosition;

        public Vector3 InactivePosition
        {
            get { return inactivePosition; }
        }
    }
}
