using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>The viewport of a scrolled UGUI list, for the rows that ask whether they are in view.</summary>
    public class PDSUGUIViewportHelper : MonoBehaviour
    {
    }
}
