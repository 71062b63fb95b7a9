/*
 * Shows exactly one of two interact buttons: the normal one while the portal is closed, the
 * pressed one while it is open.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>Switches a portal button between its closed (normalBtn) and opened (pressedBtn) state.</summary>
    public class AltatroOpenSuperAppPortalBtnSwitcher : MonoBehaviour
    {
        public InteractButton normalBtn;
        public InteractButton pressedBtn;

        public void OpenPortal()
        {
            SwitchButton(true);
        }

        public void ClosePortal()
        {
            SwitchButton(false);
        }

        /// <summary>
        /// Both buttons must be assigned; each switch sets both, so neither stays on alongside the
        /// other.
        /// </summary>
        private void SwitchButton(bool opened)
        {
            normalBtn.gameObject.SetActive(!opened);
            pressedBtn.gameObject.SetActive(opened);
        }
    }
}
