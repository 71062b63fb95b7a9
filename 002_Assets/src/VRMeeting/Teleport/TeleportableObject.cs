using UnityEngine;

namespace VRMeeting.Teleport
{
    /// <summary>A surface the teleport pointer lands on (Valid) or is refused by (Invalid).</summary>
    public class TeleportableObject : MonoBehaviour
    {
        [SerializeField] private TeleportingTag currentTeleportingTag = TeleportingTag.Valid;

        public TeleportingTag CurrentTeleportingTag
        {
            get { return currentTeleportingTag; }
            set { currentTeleportingTag = value; }
        }
    }
}
