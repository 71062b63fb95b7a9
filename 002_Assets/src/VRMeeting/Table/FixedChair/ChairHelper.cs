using UnityEngine;

namespace VRMeeting.Table.FixedChair
{
    /// <summary>The author's chair of a custom scene's seat, numbered as its seat.</summary>
    public class ChairHelper : MonoBehaviour
    {
        public int SeatIndex { get; set; }
    }
}
