using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>
    /// A meeting table: its size, where the tablet stands for a user at it, and whether the user is near it.
    /// The table the user is at and the seat they sat down in are known to all.
    /// </summary>
    public class TableDevice : MonoBehaviour
    {
        [Serializable]
        public class TableData
        {
            public TableSize tableSize;
        }

        public static TableDevice CurrentTable { get; private set; }

        public static TableData CurrentTableData { get; private set; }

        public static SeatTarget CurrentTeleportedEnterSeat { get; set; }

        [SerializeField]
        private TableData tableData = new TableData();

        [SerializeField]
        private float genieDistance = 0.8f;

        [SerializeField]
        private float genieHeight = 0.3f;

        [SerializeField]
        private float nearAreaRadius = 2f;

        public float GenieDistance
        {
            get { return genieDistance; }
        }

        public float GenieHeight
        {
            get { return genieHeight; }
        }

        public bool IsUserAtNearArea
        {
            get
            {
                Vector3 head = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                head.y = transform.position.y;
                return Vector3.Distance(head, transform.position) <= nearAreaRadius;
            }
        }

        private void OnEnable()
        {
            CurrentTable = this;
            CurrentTableData = tableData;
        }

        private void OnDisable()
        {
            if (CurrentTable == this)
            {
                CurrentTable = null;
                CurrentTableData = null;
            }
        }
    }
}
