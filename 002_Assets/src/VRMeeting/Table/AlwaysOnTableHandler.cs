using UnityEngine;

namespace VRMeeting.Table
{
    /// <summary>Marks a table that stays up whatever the room's table setting (a custom scene's table).</summary>
    public class AlwaysOnTableHandler : MonoBehaviour
    {
    }
}
