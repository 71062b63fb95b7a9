using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>A meeting table and its seats; a custom scene's table has the author's shape, size and seats.</summary>
    public class Table : MonoBehaviour
    {
        [SerializeField] private bool isCustomShapeAndSize = false;
        [SerializeField] private TeleportableSeat[] seats = new TeleportableSeat[0];

        public void ForceSetShapeAndSizeToCustom()
        {
            isCustomShapeAndSize = true;
        }

        public void AssignSeats(TeleportableSeat[] assignedSeats)
        {
            seats = assignedSeats;
        }

        /// <summary>Shows the seats, numbered in their order.</summary>
        public void SetupSeats()
        {
            for (int n = 0; n < seats.Length; n++)
            {
                seats[n].SeatIndex = n;
                seats[n].gameObject.SetActive(true);
            }
            Debug.Log("[Table][SetupSeats] " + seats.Length + " seats, custom: " + isCustomShapeAndSize);
        }
    }
}
