using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>Where a form's keyboard opens.</summary>
    public class BaseKeyBoardSpawner : MonoBehaviour
    {
    }
}
