using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>
    /// A seat at a table, with where the tablet stands for the user sitting in it.
    /// </summary>
    public class SeatTarget : MonoBehaviour
    {
        [SerializeField]
        private Transform geniePoint;

        public Vector3 GeniePosition
        {
            get { return geniePoint.position; }
        }
    }
}
