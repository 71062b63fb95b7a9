/*
 * Keeps the two mirror buttons opposite each other, so only open or only close shows, and fills
 * their hint text from the language manager. Every step null-checks its field, so a prefab may
 * leave any part unset. Once RemoveMirrorBtns has destroyed the buttons, the switch calls find
 * nothing left to change.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>The status bar's buttons that open and close the window's mirror (its mirror camera's view).</summary>
    public class NORVATECStatusBarMirrorBtnsView : MonoBehaviour
    {
        [SerializeField]
        private InteractButton openMirrorWindowBtn;
        [SerializeField]
        private InteractButton closeMirrorWindowBtn;
        [SerializeField]
        private TextMeshProUGUI mirrorWindowBtnHintText;

        public void SwitchToOpenMirrorWindowBtn()
        {
            SetMirrorBtnsActive(true);
        }

        public void SwitchToCloseMirrorWindowBtn()
        {
            SetMirrorBtnsActive(false);
        }

        /// <summary>
        /// True shows the open button and hides the close one; false does the reverse. Each button
        /// is set on its own, so one may be missing while the other still switches.
        /// </summary>
        private void SetMirrorBtnsActive(bool inOpenBtnActive)
        {
            if (null != openMirrorWindowBtn)
            {
                openMirrorWindowBtn.gameObject.SetActive(inOpenBtnActive);
            }
            if (null != closeMirrorWindowBtn)
            {
                closeMirrorWindowBtn.gameObject.SetActive(!inOpenBtnActive);
            }
        }

        public void SetupL10nHintTexts()
        {
            if (null != mirrorWindowBtnHintText)
            {
                // The hint is looked up once per call, so after a language change it shows the new
                // text only when this is called again.
                mirrorWindowBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_BTNHINT_MIRROR_BIGSCREEN");
            }
        }

        /// <summary>The plan has no mirror: the buttons go.</summary>
        public void RemoveMirrorBtns()
        {
            Debug.Log("[NORVATECStatusBarMirrorBtnsView][RemoveMirrorBtns]");
            if (null != openMirrorWindowBtn)
            {
                Destroy(openMirrorWindowBtn.gameObject);
                // The field is cleared so that later switch calls skip it in their null checks
                // instead of reaching a destroyed button.
                openMirrorWindowBtn = null;
            }
            if (null != closeMirrorWindowBtn)
            {
                Destroy(closeMirrorWindowBtn.gameObject);
                closeMirrorWindowBtn = null;
            }
        }
    }
}
