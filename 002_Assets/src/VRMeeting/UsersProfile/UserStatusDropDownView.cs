/*
 * Each setter switches a single serialized element's active state or text and keeps no state. The
 * caller decides what shows: nothing here turns one status icon off when another is turned on, or
 * ties the list to the input button.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UsersProfile
{
    /// <summary>The status drop-down: the chosen status with its icon, and the list that opens under it.</summary>
    public class UserStatusDropDownView : MonoBehaviour
    {
        [SerializeField] private InteractButton inputBtn;
        [SerializeField] private TextMeshProUGUI selectedStatusText;
        /// <summary>
        /// The list opens or closes only through this setter. Pressing inputBtn does not toggle it
        /// here.
        /// </summary>
        [SerializeField] private GameObject dropDownObj;
        /// <summary>
        /// The up and down arrows are separate objects, so showing one does not hide the other.
        /// </summary>
        [SerializeField] private GameObject dropDownUpBtn;
        [SerializeField] private GameObject dropDownDownBtn;
        [SerializeField] private GameObject userIdRoot;
        /// <summary>
        /// There are five status icons, each with its own setter. To show one, the caller must
        /// switch off the other four.
        /// </summary>
        [SerializeField] private GameObject statusOnlineIcon;
        [SerializeField] private GameObject statusBusyIcon;
        [SerializeField] private GameObject statusAwayIcon;
        [SerializeField] private GameObject statusDoNotDisturbIcon;
        [SerializeField] private GameObject statusOfflineIcon;

        public void SetInputBtnForcePressed(bool isPressed)
        {
            // The flag goes straight to InteractButton.ForceBtnStateToPressed.
            inputBtn.ForceBtnStateToPressed(isPressed);
        }

        public void SetSelectedStatus(string text)
        {
            // Only the text changes. The status icon has to be set separately.
            selectedStatusText.text = text;
        }

        public void SetDropDownObjActive(bool isActive)
        {
            dropDownObj.SetActive(isActive);
        }

        public void SetDropDownUpBtnActive(bool isActive)
        {
            dropDownUpBtn.SetActive(isActive);
        }

        public void SetDropDownDownBtnActive(bool isActive)
        {
            dropDownDownBtn.SetActive(isActive);
        }

        public void SetUserIdRootActive(bool isActive)
        {
            userIdRoot.SetActive(isActive);
        }

        public void SetStatusOnlineIconActive(bool isActive)
        {
            statusOnlineIcon.SetActive(isActive);
        }

        public void SetStatusBusyIconActive(bool isActive)
        {
            statusBusyIcon.SetActive(isActive);
        }

        public void SetStatusAwayIconActive(bool isActive)
        {
            statusAwayIcon.SetActive(isActive);
        }

        public void SetStatusDoNotDisturbIconActive(bool isActive)
        {
            statusDoNotDisturbIcon.SetActive(isActive);
        }

        public void SetStatusOfflineIconActive(bool isActive)
        {
            statusOfflineIcon.SetActive(isActive);
        }
    }
}
