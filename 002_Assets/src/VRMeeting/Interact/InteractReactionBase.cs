using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// A reaction of a custom scene's buttons, area triggers and timelines on one of the author's objects (id: that
    /// object's name): React(true) plays, shows or opens it, React(false) stops, hides or closes it.
    /// </summary>
    public abstract class InteractReactionBase : MonoBehaviour
    {
        public string id;
        public bool isMultiPlayer;

        public abstract void React(bool execute);
    }
}
