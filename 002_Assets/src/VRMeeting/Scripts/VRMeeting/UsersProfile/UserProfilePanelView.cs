/*
 * Passive view for the user profile panel: it writes text into serialized labels and toggles the
 * panel, loading indicator, buttons and two content roots, with no logic beyond guards. Each
 * setter returns without effect when its serialized reference is unassigned. Each active-state
 * setter calls SetActive only when the state actually changes. The SetUserInfo overload the
 * controller picks decides which content root is visible.
 */
#region

using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.TALRATIX.OMC;

#endregion

namespace VRMeeting.UsersProfile {
  public class UserProfilePanelView : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI talratixUsernameText;
    [SerializeField] private TextMeshProUGUI emailText;
    [SerializeField] private TextMeshProUGUI jobText;
    [SerializeField] private TextMeshProUGUI orgText;
    [SerializeField] private TextMeshProUGUI buildText;
    [SerializeField] private TextMeshProUGUI roleText;
    [SerializeField] private TextMeshProUGUI vvhUsernameText;
    [SerializeField] private TextMeshProUGUI idText;
    [SerializeField] private GameObject userProfilePanelRoot;
    [SerializeField] private InteractButton switchBuildBtn;
    [SerializeField] private GameObject loadingObj;
    [SerializeField] private InteractButton talratixEditNameBtn;
    [SerializeField] private InteractButton vvhEditNameBtn;
    [SerializeField] private InteractButton calibrateBtn;
    [SerializeField] private GameObject talratixContentRoot;
    [SerializeField] private GameObject contentRoot;
    [SerializeField] private InteractButton closeBtn;
    [SerializeField] private InteractButton mobileCloseBtn;

    /// <summary>
    /// Clears the name, email, organization, building and role labels before any data arrives; the
    /// job title and id labels keep their editor text.
    /// </summary>
    private void Awake() {
      SetUserName(string.Empty);
      SetEmail(string.Empty);
      SetOrganization(string.Empty);
      SetBuilding(string.Empty);
      SetRole(string.Empty);
    }

    public void SetUserProfilePanelActive(bool isActive) {
      if (userProfilePanelRoot == null) return;

      if (userProfilePanelRoot.activeSelf != isActive) userProfilePanelRoot.SetActive(isActive);
    }

    public void SetLoadingObjActive(bool isActive) {
      if (loadingObj == null) return;

      if (loadingObj.activeSelf != isActive) loadingObj.SetActive(isActive);
    }

    /// <summary>
    /// Org user layout: shows the org content root, hides the generic one and fills only name and
    /// email. Organization and building come through their own setters.
    /// </summary>
    public void SetUserInfo(TalratixUserInfo talratixUserInfo) {
      SetTalratixContentRootActive(true);
      SetContentRootActive(false);
      SetUserName(talratixUserInfo.name);
      SetEmail(talratixUserInfo.email);
    }
    
    /// <summary>
    /// Generic layout: shows the other content root, with the user's name and PreferredUsername in
    /// the id label.
    /// </summary>
    public void SetUserInfo(FriendGraph.IUser iUser) {
      SetTalratixContentRootActive(false);
      SetContentRootActive(true);
      SetUserName(iUser.Name);
      SetId(iUser.PreferredUsername);
    }

    /// <summary>
    /// Uses the org layout for a user without org info and fills every org field with "-", so no
    /// label cleared in Awake stays blank.
    /// </summary>
    public void SetUserInfo(VRMeeting.Users.User user) {
      SetUserName(user.Profile.Name);
      SetTalratixContentRootActive(true);
      SetContentRootActive(false);
      SetEmail("-");
      SetOrganization("-");
      SetBuilding("-");
      SetRole("-");
    }

    /// <summary>
    /// Writes only the org-layout name label; every SetUserInfo overload and UpdateUserNameEvent go
    /// through here.
    /// </summary>
    public void SetUserName(string userName) {
      if (talratixUsernameText == null) return;

      talratixUsernameText.text = userName;
    }

    public void SetEmail(string email) {
      if (emailText == null) return;

      emailText.text = email;
    }

    public void SetJobTitle(string job) {
      if (jobText == null) return;

      jobText.text = job;
    }

    public void SetOrganization(string org) {
      if (orgText == null) return;

      orgText.text = org;
    }

    public void SetBuilding(string build) {
      if (buildText == null) return;

      buildText.text = build;
    }

    public void SetRole(string role) {
      if (roleText == null) return;
      
      roleText.text = role;
    }

    public void SetId(string id) {
      if (idText == null) return;
      
      idText.text = id;
    }

    public void SetSwitchBuildBtnActive(bool isActive) {
      if (switchBuildBtn == null) return;

      if (switchBuildBtn.gameObject.activeSelf != isActive) switchBuildBtn.gameObject.SetActive(isActive);
    }
    /// <summary>
    /// Affects only the org-layout edit-name button.
    /// </summary>
    public void SetEditNameBtnActive(bool isActive) {
      if (talratixEditNameBtn == null) return;

      if (talratixEditNameBtn.gameObject.activeSelf != isActive) talratixEditNameBtn.gameObject.SetActive(isActive);
    }

    public void SetCalibrateBtnActive(bool isActive) {
      if (calibrateBtn == null) return;

      if (calibrateBtn.gameObject.activeSelf != isActive) calibrateBtn.gameObject.SetActive(isActive);
    }

    public void SetTalratixContentRootActive(bool isActive) {
      if (talratixContentRoot == null) return;

      if (talratixContentRoot.activeSelf != isActive) talratixContentRoot.SetActive(isActive);
    }

    public void SetContentRootActive(bool isActive) {
      if (contentRoot == null) return;

      if (contentRoot.activeSelf != isActive) contentRoot.SetActive(isActive);
    }

    public void SetCloseBtnActive(bool isActive) {
      if (closeBtn == null) return;

      if (closeBtn.gameObject.activeSelf != isActive) closeBtn.gameObject.SetActive(isActive);
    }

    public void SetMobileCloseBtnActive(bool isActive) {
      if (mobileCloseBtn == null) return;

      if (mobileCloseBtn.gameObject.activeSelf != isActive) mobileCloseBtn.gameObject.SetActive(isActive);
    }
  }
}
