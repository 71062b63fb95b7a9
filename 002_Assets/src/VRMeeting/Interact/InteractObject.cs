/*
 * Shows its source object on React(true) and hides it on React(false) by toggling its active
 * state. SetupSource or the inspector supplies the object.
 */
using UnityEngine;

namespace VRMeeting.Interact
{
    public class InteractObject : InteractReactionBase
    {
        [SerializeField] private GameObject source;

        public void SetupSource(GameObject sourceObj)
        {
            source = sourceObj;
        }

        public override void React(bool execute)
        {
            Debug.Log("[InteractObject][React] " + id + ": " + execute);
            source.SetActive(execute);
        }
    }
}
