using UnityEngine;

namespace VRMeeting.AssembleGroup.UI
{
    /// <summary>The host's panel for assembling the room's members in one place.</summary>
    public class AssembleGroupPanelController : MonoBehaviour
    {
        public void OnCloseBtnClick()
        {
            Debug.Log("[AssembleGroupPanelController][OnCloseBtnClick]");
            Destroy(gameObject);
        }
    }
}
