using System;

namespace VRMeeting.Table
{
    /// <summary>
    /// The table the user is at (the last one entered the scene), its data, and the seat the user sat down in.
    /// </summary>
    public static class TableDevice
    {
        [Serializable]
        public class TableData
        {
            public TableSize tableSize;
        }

        public static Table CurrentTable { get; set; }

        public static TableData CurrentTableData
        {
            get { return null == CurrentTable ? null : CurrentTable.Data; }
        }

        public static TeleportableSeat CurrentTeleportedEnterSeat { get; set; }
    }
}
