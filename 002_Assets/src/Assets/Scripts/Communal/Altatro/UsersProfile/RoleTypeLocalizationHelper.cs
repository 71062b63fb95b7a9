/*
 * Shows the user's role in one organization as localized text on a TextMeshPro label, optionally
 * inserted into a localized format string. SetOrgRole picks the organization entry by id and
 * stores it. UpdateText rebuilds the label on enable, after SetOrgRole, and when an EventBus
 * settings event reports a language change while the component is enabled. Role strings are
 * matched by substring to owner labels and joined with commas, with the member label as the
 * fallback. A key with no translation is shown as the key itself.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// Helper class to localize role types in user profiles.
    /// </summary>
    public class RoleTypeLocalizationHelper : MonoBehaviour
    {
        private const string StringAccountOwnerKey = "STRING_UserProfileMenu_AccountOwner";
        private const string StringBuildingOwnerKey = "STRING_UserProfileMenu_BuildingOwner";
        private const string StringSpaceOwnerKey = "STRING_UserProfileMenu_SpaceOwner";
        private const string StringMemberKey = "STRING_RolesPermission_Role_Member";
        [SerializeField]
        private TextMeshProUGUI roleText;
        [SerializeField]
        private string roleStrKey;
        
        /// <summary>
        /// Stays null until SetOrgRole finds a matching org_id, and is not cleared when no match is
        /// found, so an earlier organization is kept.
        /// </summary>
        private TalratixOrgInfoBasic currentOrgInfo;

        private void OnEnable()
        {
            // Subscribing before the first UpdateText means later language changes refresh the
            // label; OnDisable removes this same handler.
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
            UpdateText();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
        }

        private void OnNORVATECSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateText();
            }
        }

        public void SetOrgRole(TalratixUserInfo talratixUserInfo, string orgId)
        {
            foreach (var orgInfo in talratixUserInfo.org)
            {
                if (orgInfo.org_id == orgId)
                {
                    currentOrgInfo = orgInfo;
                    break;
                }
            }
            UpdateText();
        }
        
        private void UpdateText()
        {
            var orgRoleStr = GetOrgRoleStr(currentOrgInfo);
            // When roleStrKey is set, its localized text is used as a format string and the role
            // text fills {0}; otherwise the role text is shown alone.
            var finalStr = string.IsNullOrEmpty(roleStrKey) ? orgRoleStr : string.Format(GetLocalizationStr(roleStrKey), orgRoleStr);

            // Clean up any child text components
            var childTextArray = roleText.GetComponentsInChildren<TMP_SubMeshUI>(true);
            // Removes the TMP sub-mesh children left by the previous text; ForceMeshUpdate(true)
            // then rebuilds the mesh, and any sub-meshes it needs, in this frame.
            foreach (var i in childTextArray)
            {
                DestroyImmediate(i.gameObject);
            }
            
            roleText.text = finalStr;
            roleText.ForceMeshUpdate(true);
        }
        
        private string GetOrgRoleStr(TalratixOrgInfoBasic orgInfo)
        {
            // A null orgInfo gives an empty string, while an org with no roles gives the member
            // label.
            if (null != orgInfo && orgInfo.roles.Count > 0)
            {
                string allRoleStr = string.Empty;
                foreach (var role in orgInfo.roles)
                {
                    string strRoleType = string.Empty;
                    // Matching is by substring, with "account" checked before "building" and
                    // "space", so a role containing both "account" and "building" shows as account
                    // owner; roles without "owner" add nothing. For example, roles
                    // ["account_owner", "space_owner"] become the two owner labels joined by ", ".
                    if (role.Contains("owner"))
                    {
                        if (role.Contains("account"))
                        {
                            strRoleType = GetLocalizationStr(StringAccountOwnerKey);
                        }
                        else if (role.Contains("building"))
                        {
                            strRoleType = GetLocalizationStr(StringBuildingOwnerKey);
                        }
                        else if (role.Contains("space"))
                        {
                            strRoleType = GetLocalizationStr(StringSpaceOwnerKey);
                        }
                    }
                    
                    if (!string.IsNullOrEmpty(strRoleType))
                    {
                        allRoleStr += (string.IsNullOrEmpty(allRoleStr) ? strRoleType : ", " + strRoleType);
                    }
                }
                return string.IsNullOrEmpty(allRoleStr) ? GetLocalizationStr(StringMemberKey) : allRoleStr;
            }
            return orgInfo != null ? GetLocalizationStr(StringMemberKey) : string.Empty;
        }

        private string GetLocalizationStr(string strKey)
        {
            var localizationStr = SmartLocalization.LanguageManager.Instance.GetTextValue(strKey);
            // A null or empty lookup result falls back to the raw key, so a missing translation
            // still shows text.
            return string.IsNullOrEmpty(localizationStr) ? strKey : localizationStr;
        }
    }
}
