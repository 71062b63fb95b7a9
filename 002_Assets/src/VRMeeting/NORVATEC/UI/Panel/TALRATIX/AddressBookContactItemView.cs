/*
 * Drives the visuals of one contact row by toggling child objects and setting texts through the
 * null-safe helpers, so unassigned parts are skipped. The online status is held as a localization
 * key in statusKey: each SetStatus variant stores a key, and ChangeLanguage turns it into text.
 * This lets the row re-localize on a language switch without being given the status again. The
 * location text is parsed from a pipe-separated string and localized for the cases it recognizes.
 */
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A contact row: names, online status and location, friend mark, mutual friends, selection and its buttons.</summary>
    public class AddressBookContactItemView : AddressBookUserItemView
    {
        public enum RelationshipIcon
        {
            None,
            Friend
        }

        [SerializeField] private GameObject nameRoot;
        [SerializeField] private TextMeshProUGUI preferredNameText;
        [SerializeField] private GameObject onlineStatusRoot;
        [SerializeField] private TextMeshProUGUI onlineStatusText;
        [SerializeField] private TextMeshProUGUI locationText;
        [SerializeField] private GameObject friendIcon;
        [SerializeField] private GameObject mutualFriendsRoot;
        [SerializeField] private TextMeshProUGUI mutualFriendsText;
        [SerializeField] private GameObject plusButton;
        [SerializeField] private GameObject buttonsRoot;
        [SerializeField] private GameObject selectedBackground;
        [SerializeField] private GameObject selectedIcon;
        [SerializeField] private GameObject checkedButton;
        [SerializeField] private GameObject uncheckedButton;

        /// <summary>
        /// Starts as the offline key, so a row whose status was never set reads as offline.
        /// </summary>
        private string statusKey = "STRING_AddressBook_UserProfile_Status_Offline";

        public void ChangeLanguage()
        {
            // A key without a localized value is shown as it stands.
            AddressBookCommonUtils.SetText(onlineStatusText, LanguageManager.Instance.GetTextValue(statusKey) ?? statusKey);
        }

        public void EnableName()
        {
            AddressBookCommonUtils.SetGameObjectActive(nameRoot, true);
        }

        public void DisableName()
        {
            AddressBookCommonUtils.SetGameObjectActive(nameRoot, false);
        }

        public void SetPreferredName(string preferredName)
        {
            AddressBookCommonUtils.SetText(preferredNameText, preferredName);
        }

        public void EnableOnlineStatus(bool enabled)
        {
            AddressBookCommonUtils.SetGameObjectActive(onlineStatusRoot, enabled);
        }

        /// <summary>
        /// The key is stored before localizing, which lets a later ChangeLanguage redraw the same
        /// status in a new language.
        /// </summary>
        private void SetStatus(string key)
        {
            statusKey = key;
            ChangeLanguage();
        }

        public void SetStatusOnline() => SetStatus("STRING_AddressBook_Filter_Online");
        public void SetStatusOffline() => SetStatus("STRING_AddressBook_UserProfile_Status_Offline");
        public void SetStatusBusy() => SetStatus("STRING_PersonalOffice_OwnerStatus_Busy");
        public void SetStatusIdle() => SetStatus("Idle");
        public void SetStatusBeRightBack() => SetStatus("STRING_BtnHint_SyncMenu_Brb");
        public void SetStatusDoNotDistrub() => SetStatus("STRING_SettingsMenu_Privacy_DoNotDisturb");
        public void SetStatusUnknown() => SetStatus("Unknown");

        /// <summary>"inspace|space name|..." reads "In space name", "athome_...|..." "At home"; other locations as they are.</summary>
        public void SetLocationInfo(string location)
        {
            // A null location is treated as empty; Split then yields one part, so neither
            // localized case can match.
            string[] parts = (location ?? "").Split('|');
            string text = location ?? "";
            // Example: "inspace|Lobby|x" gives parts[1] "Lobby", which is formatted into the
            // localized space text; "inspace|" has an empty second part and is shown as it stands.
            if (parts.Length > 1 && parts[1] != "" && text.StartsWith("inspace"))
            {
                text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Someone_Space"), parts[1]);
            }
            else if (parts.Length > 1 && parts[1] != "" && text.StartsWith("athome_"))
            {
                // Any "athome_" location with a non-empty second part reads the same localized
                // text; the second part is not shown.
                text = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Location_Info_At_Home");
            }
            else if (text == "unknown|")
            {
                // Only the exact string "unknown|" is blanked; other forms pass through unchanged.
                text = "";
            }
            AddressBookCommonUtils.SetText(locationText, text);
        }

        public void SetRelationshipIcon(RelationshipIcon icon)
        {
            AddressBookCommonUtils.SetGameObjectActive(friendIcon, icon == RelationshipIcon.Friend);
        }

        public void ShowMutualFriends(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(mutualFriendsRoot, show);
        }

        public void SetMutualFriendsText(List<string> mutualFriendsHeadIconUrls)
        {
            // Shows how many entries the list has, with null counting as 0; the URLs themselves
            // are not displayed.
            AddressBookCommonUtils.SetText(mutualFriendsText, (mutualFriendsHeadIconUrls?.Count ?? 0).ToString());
        }

        public void SetMutualFriendIcon(List<string> mutualFriendsHeadIconUrls)
        {
            // The mutual-friends block shows only for a non-empty list.
            ShowMutualFriends(mutualFriendsHeadIconUrls != null && mutualFriendsHeadIconUrls.Count > 0);
        }

        public void SetMutualFriendIconToDefault(List<string> mutualFriendsHeadIconUrls)
        {
            // Always hides the block, whatever list is passed.
            ShowMutualFriends(false);
        }

        public void ShowPlusButton(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(plusButton, show);
        }

        public void DisplayButtons(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(buttonsRoot, show);
        }

        public void ShowSelectedBackground(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(selectedBackground, show);
        }

        public void SetContactSelectedIcon(bool show)
        {
            AddressBookCommonUtils.SetGameObjectActive(selectedIcon, show);
        }

        /// <summary>
        /// The checked and unchecked buttons are switched together, so the pair never shows both
        /// states.
        /// </summary>
        public void setCheckedButton()
        {
            AddressBookCommonUtils.SetGameObjectActive(checkedButton, true);
            AddressBookCommonUtils.SetGameObjectActive(uncheckedButton, false);
        }

        public void setUncheckedButton()
        {
            AddressBookCommonUtils.SetGameObjectActive(checkedButton, false);
            AddressBookCommonUtils.SetGameObjectActive(uncheckedButton, true);
        }
    }
}
