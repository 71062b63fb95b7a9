using UnityEngine;

namespace VRMeeting.RoomSubregion
{
    /// <summary>Marks a room that is divided into subregions (a custom scene's regions).</summary>
    public class SubregionDevice : MonoBehaviour
    {
    }
}
