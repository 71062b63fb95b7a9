/*
 * Shown while this user's control request waits. Cancelling hides the view, sends the unrequest
 * through the parent UI, then updates the parent's status bar. SetParentUiRef must run before a
 * cancel, because parentUi is used without a null check.
 */
using UnityEngine;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>The requester's wait for the window owner's answer; cancelling takes the request back.</summary>
    public class NORVATECWaitingRequestWindowControlUiController : MonoBehaviour
    {
        private NORVATECUiStackObj parentUi;

        public void SetParentUiRef(NORVATECUiStackObj inParentUi)
        {
            parentUi = inParentUi;
        }

        public void Show(bool inShow)
        {
            gameObject.SetActive(inShow);
        }

        public void OnCancelBtnClick()
        {
            Debug.Log("[NORVATECWaitingRequestWindowControlUiController][OnCancelBtnClick]");
            // The view is hidden first, so it is gone even if one of the two calls below throws.
            Show(false);
            parentUi.SendUnrequestControlMessage();
            parentUi.StatusBar.StatusBarView.OnUnRequestControlBtnClick();
        }
    }
}
