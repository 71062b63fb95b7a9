/*
 * Drives the login panel's 3D widgets through public setters that write into TextMeshPro labels,
 * highlight renderers and button GameObjects assigned in the Inspector; callers decide when each
 * setter runs. Server options form two independent groups, two Photon servers and four Azure/AWS
 * servers, and each Set…Selected method shows the selected twin of one option and the plain button
 * of every other option in its group. Textbox focus is shown by switching a tile index on each
 * highlight material, and ChangeLanguage rereads the localized labels from SmartLocalization's
 * LanguageManager.
 */
using CommonComponent;
using Events.EventArguments.Authentication;
using Events.EventArguments.Room;
using System;
using TMPro;
using UiLibrary;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;
using VRMeeting;
namespace VRMeeting.Menu
{
    /// <summary>
    /// Most setters dereference their serialized references without a null check, so every field
    /// used by a called method must be assigned in the Inspector; only the upsell label and upsell
    /// button are guarded.
    /// </summary>
    public class LoginMenuView : MenuView
    {
        [SerializeField]
        private TextMeshPro userNameText;

        [SerializeField]
        private TextMeshPro versionLabelText;

        [SerializeField]
        private TextMeshPro roomIdLabelText;

        [SerializeField]
        private TextMeshPro passwordLabelText;

        [SerializeField]
        private TextMeshPro roomIdInputText;

        [SerializeField]
        private TextMeshPro passwordInputText;

        [SerializeField]
        private TextMeshPro errorMessageText;

        [SerializeField]
        private TextMeshPro supportLabelText;

        [SerializeField]
        private TextMeshPro upSellLabelText;

        /// <summary>
        /// These three highlight renderers show focus through the _CurrentTileId value their
        /// material receives in SetTextboxFocus.
        /// </summary>
        [SerializeField]
        private Renderer userNameTextboxHighlightRenderer;

        [SerializeField]
        private Renderer roomIdTextboxHightlightRenderer;

        [SerializeField]
        private Renderer passwordTextboxHighlightRenderer;

        [SerializeField]
        private Renderer avatarIconRenderer;

        [SerializeField]
        private GameObject qrCodeButton;

        [SerializeField]
        private GameObject loginButton;

        [SerializeField]
        private GameObject settingButton;

        [SerializeField]
        private GameObject upSellButton;

        /// <summary>
        /// Each server option has a plain GameObject and a selected GameObject, and the
        /// Set…Selected methods keep exactly one of the two active.
        /// </summary>
        [SerializeField]
        private GameObject azureLocalServerYellowZoneButton;

        [SerializeField]
        private GameObject azureLocalServerYellowZoneSelectedButton;

        [SerializeField]
        private GameObject awsDevServerButton;

        [SerializeField]
        private GameObject awsDevServerSelectedButton;

        [SerializeField]
        private GameObject awsStgServerButton;

        [SerializeField]
        private GameObject awsStgServerSelectedButton;

        [SerializeField]
        private GameObject awsPrdServerButton;

        [SerializeField]
        private GameObject awsPrdServerSelectedButton;

        [SerializeField]
        private GameObject photonServerLocalYellowZoneButton;

        [SerializeField]
        private GameObject photonServerLocalYellowZoneSelectedButton;

        [SerializeField]
        private GameObject photonServerOfficialButton;

        [SerializeField]
        private GameObject photonServerOfficialSelectedButton;

        [SerializeField]
        private TextMeshPro webBrowserToggleBtnText;

        /// <summary>
        /// Spinner shown while the user name is being updated; it is only toggled through
        /// SetUpdateUserNameCircularProgressBarActive.
        /// </summary>
        [SerializeField]
        private GameObject updateUserNameCircularProgressBar;

        [SerializeField]
        private GameObject loginLoadingCircle;

        public void ChangeLanguage()
        {
			// The room ID and password labels are upper-cased after lookup, while the support and
			// upgrade labels keep the case of the localized text.
			roomIdLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterRoomId").ToUpper();
			passwordLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterPassword").ToUpper();
			// The <u> tags are TextMeshPro rich text, so the support and upgrade labels render
			// underlined.
			supportLabelText.text = "<u>" + SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_Support") + "</u>";
			// Goes through SetText, which skips a null upSellLabelText, unlike the three
			// assignments above, which need their labels assigned.
			SetText(upSellLabelText, "<u>" + SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_Button_Upgrade") + "</u>");
		}

		public void SetUserNameText(string name)
        {
            userNameText.text = name;
        }

        /// <summary>
        /// Photon group: the selected server's plain button is hidden and replaced by its selected
        /// twin, and the other server shows its plain button.
        /// </summary>
        public void SetPhotonServerLocalYellowZoneSelected()
        {
            photonServerLocalYellowZoneButton.SetActive(false);
            photonServerLocalYellowZoneSelectedButton.SetActive(true);
            photonServerOfficialButton.SetActive(true);
            photonServerOfficialSelectedButton.SetActive(false);
        }

        public void SetPhotonServerOfficialSelected()
        {
            photonServerLocalYellowZoneButton.SetActive(true);
            photonServerLocalYellowZoneSelectedButton.SetActive(false);
            photonServerOfficialButton.SetActive(false);
            photonServerOfficialSelectedButton.SetActive(true);
        }

        /// <summary>
        /// Azure/AWS group: each of the four methods here activates one selected twin and the plain
        /// buttons of the other three. This group never touches the Photon buttons, so one option
        /// from each group appears selected.
        /// </summary>
        public void SetAzureLocalServerYellowZoneSelected()
        {
            azureLocalServerYellowZoneButton.SetActive(false);
            azureLocalServerYellowZoneSelectedButton.SetActive(true);
            awsDevServerButton.SetActive(true);
            awsDevServerSelectedButton.SetActive(false);
            awsStgServerButton.SetActive(true);
            awsStgServerSelectedButton.SetActive(false);
            awsPrdServerButton.SetActive(true);
            awsPrdServerSelectedButton.SetActive(false);
        }

        public void SetAwsDevServerSelected()
        {
            azureLocalServerYellowZoneButton.SetActive(true);
            azureLocalServerYellowZoneSelectedButton.SetActive(false);
            awsDevServerButton.SetActive(false);
            awsDevServerSelectedButton.SetActive(true);
            awsStgServerButton.SetActive(true);
            awsStgServerSelectedButton.SetActive(false);
            awsPrdServerButton.SetActive(true);
            awsPrdServerSelectedButton.SetActive(false);
        }

        public void SetAwsStgServerSelected()
        {
            azureLocalServerYellowZoneButton.SetActive(true);
            azureLocalServerYellowZoneSelectedButton.SetActive(false);
            awsDevServerButton.SetActive(true);
            awsDevServerSelectedButton.SetActive(false);
            awsStgServerButton.SetActive(false);
            awsStgServerSelectedButton.SetActive(true);
            awsPrdServerButton.SetActive(true);
            awsPrdServerSelectedButton.SetActive(false);
        }

        public void SetAwsPrdServerSelected()
        {
            azureLocalServerYellowZoneButton.SetActive(true);
            azureLocalServerYellowZoneSelectedButton.SetActive(false);
            awsDevServerButton.SetActive(true);
            awsDevServerSelectedButton.SetActive(false);
            awsStgServerButton.SetActive(true);
            awsStgServerSelectedButton.SetActive(false);
            awsPrdServerButton.SetActive(false);
            awsPrdServerSelectedButton.SetActive(true);
        }

        public void SetWebBrowserToggleBtnOnOff(bool on)
        {
            Debug.Log("[LoginMenuView::SetWebBrowserBtnSelected]: " + on);
            // The label text is fixed English with a line break and is not taken from
            // LanguageManager, so ChangeLanguage does not affect it.
            if (on == true)
            {
                webBrowserToggleBtnText.text = "Web Browser\nON";
            }
            else
            {
                webBrowserToggleBtnText.text = "Web Browser\nOFF";
            }
        }

        public void SetVersionText(string versionNumber)
        {
            // Prefixes the given string, so passing "3" shows "VER 3".
            versionLabelText.text = "VER " + versionNumber;
        }

        public void SetErrorMessageText(string text)
        {
            // Turning the label's GameObject off and on around the text change triggers OnDisable
            // and then OnEnable on its components, even when the text is the same as before.
            errorMessageText.gameObject.SetActive(false);
            errorMessageText.text = text;
            errorMessageText.gameObject.SetActive(true);
        }

        public void SetRoomIdInputText(string text)
        {
            roomIdInputText.text = text;
        }

        public void SetPasswordInputText(string text)
        {
            // Shows one asterisk per character, so "abc" becomes "***" and an empty string clears
            // the label. The text argument must not be null, because its Length is read.
            string value = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                value += "*";
            }
            passwordInputText.text = value;
        }

        /// <summary>
        /// After any of these three focus methods, exactly one highlight has tile 1 and the other
        /// two have tile 0.
        /// </summary>
        public void SetUserNameTextBoxFocus()
        {
            SetTextboxFocus(userNameTextboxHighlightRenderer, true);
            SetTextboxFocus(roomIdTextboxHightlightRenderer, false);
            SetTextboxFocus(passwordTextboxHighlightRenderer, false);
        }

        public void SetRoomIdTextBoxFocus()
        {
            SetTextboxFocus(userNameTextboxHighlightRenderer, false);
            SetTextboxFocus(roomIdTextboxHightlightRenderer, true);
            SetTextboxFocus(passwordTextboxHighlightRenderer, false);
        }

        public void SetPasswordTextBoxFocus()
        {
            SetTextboxFocus(userNameTextboxHighlightRenderer, false);
            SetTextboxFocus(roomIdTextboxHightlightRenderer, false);
            SetTextboxFocus(passwordTextboxHighlightRenderer, true);
        }

        public void SetUpdateUserNameCircularProgressBarActive(bool isActive)
        {
            updateUserNameCircularProgressBar.SetActive(isActive);
        }

        public void SetLogingLoadingCircleActive(bool active)
        {
            loginLoadingCircle.SetActive(active);
        }

        /// <summary>
        /// The login, QR code and settings buttons are always shown or hidden together.
        /// </summary>
        public void SetLoginButtonActive(bool active)
        {
            loginButton.SetActive(active);
            qrCodeButton.SetActive(active);
            settingButton.SetActive(active);
        }

        public void SetUpSellButtonActive(bool value)
        {
            // Skips an unassigned button, and skips SetActive when the button's own active flag
            // already matches the requested value.
            if (upSellButton != null && upSellButton.activeSelf != value)
            {
                upSellButton.SetActive(value);
            }
        }

        public void SetAvatarIcon(Texture2D iconTexture, bool isMale)
        {
            // Renderer.material gives this renderer its own material instance, so the texture and
            // values set here do not reach other renderers sharing the asset.
            avatarIconRenderer.material.SetTexture("_TiledTex", iconTexture);

            // The head-centre pair comes from AvatarSnapshotUtils' male or female constants, while
            // the scale pair set below is the same for both.
            if (isMale)
            {
                avatarIconRenderer.material.SetFloat("_RoiU", AvatarSnapshotUtils.MaleSnapshotHeadCenterU);
                avatarIconRenderer.material.SetFloat("_RoiV", AvatarSnapshotUtils.MaleSnapshotHeadCenterV);
            }
            else
            {
                avatarIconRenderer.material.SetFloat("_RoiU", AvatarSnapshotUtils.FemaleSnapshotHeadCenterU);
                avatarIconRenderer.material.SetFloat("_RoiV", AvatarSnapshotUtils.FemaleSnapshotHeadCenterV);
            }

            avatarIconRenderer.material.SetFloat("_RoiScaleU", AvatarSnapshotUtils.SnapshotHeadScaleU);
            avatarIconRenderer.material.SetFloat("_RoiScaleV", AvatarSnapshotUtils.SnapshotHeadScaleV);
        }

        private void SetTextboxFocus(Renderer targetTextboxObject, bool focus)
        {
            // Tile 1 marks the focused box and tile 0 an unfocused one. Writing through .material
            // changes only this box's material instance, not a material shared with the other
            // boxes.
            targetTextboxObject.material.SetInt("_CurrentTileId", focus ? 1 : 0);
        }

        private void SetText(TextMeshPro textUi, string value)
        {
            // A missing label is skipped silently instead of throwing.
            if(textUi != null)
            {
                textUi.text = value;
            }
        }
    }
}
