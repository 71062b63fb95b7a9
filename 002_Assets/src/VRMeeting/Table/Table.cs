using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>A meeting table and its seats; a custom scene's table has the author's shape, size and seats.</summary>
    public class Table : MonoBehaviour
    {
        [SerializeField] private bool isCustomShapeAndSize = false;
        [SerializeField] private TeleportableSeat[] seats = new TeleportableSeat[0];
        [SerializeField] private TableDevice.TableData tableData = new TableDevice.TableData();
        [SerializeField] private float genieDistance = 0.8f;
        [SerializeField] private float genieHeight = 0.3f;
        [SerializeField] private float nearAreaRadius = 2f;

        public TableDevice.TableData Data => tableData;

        /// <summary>How far in front of a user near the table, and how high above the floor, the tablet stands.</summary>
        public float GenieDistance => genieDistance;

        public float GenieHeight => genieHeight;

        public bool IsUserAtNearArea
        {
            get
            {
                Vector3 head = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                head.y = transform.position.y;
                return Vector3.Distance(head, transform.position) <= nearAreaRadius;
            }
        }

        private void OnEnable()
        {
            TableDevice.CurrentTable = this;
        }

        private void OnDisable()
        {
            if (TableDevice.CurrentTable == this)
            {
                TableDevice.CurrentTable = null;
            }
        }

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
