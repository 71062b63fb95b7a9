using UnityEngine;
using VRMeeting.Teleport;

namespace VRMeeting.Table
{
    /// <summary>A seat of a table that the user teleports onto to sit down.</summary>
    public class TeleportableSeat : TeleportableObject
    {
        [SerializeField] private Vector3 genieOffset = new Vector3(0f, 0.8f, 0.5f);

        public int SeatIndex { get; set; }

        /// <summary>Where the tablet stands for the user sitting here: in front of the seat.</summary>
        public Vector3 GeniePosition => transform.position + transform.rotation * genieOffset;
    }
}
