using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of every menu's view: the texts and buttons its controller sets.
    /// </summary>
    public class MenuView : MonoBehaviour
    {
    }
}
