/*
 * Shows a co-owner's avatar icon and a localized hint text that names that co-owner.
 * LoadAndShowAvatarIcon asks VRMeetingAvatarSnapshotManager for the user's snapshot and passes it
 * two callbacks. The success callback applies the texture to the sprite's material and shows the
 * avatar object. The failure callback shows the default icon instead. SetUserName only stores the
 * name, so it must be called before SetupL10n for the name to appear in the hint. While the
 * component is enabled, a language settings change runs SetupL10n again.
 */
using UnityEngine;
using TMPro;
using CommonComponent;
using CommonUtility;
using VRMeeting.Users;
using VRMeeting.Events.NORVATEC;

namespace VRMeeting.NORVATEC.UI
{
	public class NORVATECStatusBarCoOwnerIconView : MonoBehaviour
	{
		//==============================================================================
		// Methods
		//==============================================================================

		void OnEnable()
		{
			// The subscription lasts only while the component is enabled, and OnEnable does not
			// call SetupL10n itself. A language change made while the icon is disabled shows up
			// only at the next explicit SetupL10n call.
			EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
		}

		void OnDisable()
		{
			EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
		}

		public void SetupL10n()
		{
			if (null != btnHintText)
			{
				string tempStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_RemoveCoOwnerBtn_HintText");
				Debug.Log("[NORVATECStatusBarCoOwnerIconView][SetupL10n] tempStr : " + tempStr);
				// The name is inserted only when the localized string has a {0} placeholder. With
				// "Remove {0}" and a stored name X, the hint becomes "Remove X". A string with no
				// placeholder is shown as is, and the name is left out.
				if (tempStr.Contains("{0}"))
				{
					btnHintText.text = string.Format(tempStr, coOwnerName);
				}
				else
				{
					btnHintText.text = tempStr;
				}
			}
		}

		private void OnNORVATECSettingsChangedEvent(NORVATECSettingsChangedEvent inEvent)
		{
			// Settings changes other than Language are ignored, and so is a null event.
			if (inEvent != null && SettingsItemId.Language == inEvent.settingItemId)
			{
				SetupL10n();
			}
		}

		public void LoadAndShowAvatarIcon(User inUser)
		{
			Debug.Log("[NORVATECStatusBarCoOwnerIconView][LoadAndShowAvatarIcon][Enter]");

			if (null != inUser)
			{
				Debug.Log("[NORVATECStatusBarCoOwnerIconView][LoadAndShowAvatarIcon] Try to load icon for user : "
						  + SyncStringUtils.GetHideString(inUser.Profile.Name, 1));
				// The result arrives through one of the two callbacks below, never through a
				// return value.
				VRMeetingAvatarSnapshotManager.instance
					.LoadAvatarSnapshot(inUser
					, OnLoadedAvatarSucceed
					, OnLoadedAvatarFailed);
			}
			else
			{
				Debug.LogError("[NORVATECStatusBarCoOwnerIconView][LoadAndShowAvatarIcon] inUser is null");
			}

			Debug.Log("[NORVATECStatusBarCoOwnerIconView][LoadAndShowAvatarIcon][Leave]");
		}

		private void OnLoadedAvatarSucceed(Texture2D inTexture
										   , int inGenderIdx
										   , bool inIsDefaultAvatar)
		{
			Debug.Log("[NORVATECStatusBarCoOwnerIconView][OnLoadedAvatarSucceed]");
			if (null != inTexture)
			{
				Debug.Log("[NORVATECStatusBarCoOwnerIconView][OnLoadedAvatarSucceed] Texture width : " + inTexture.width
						  + ", height : " + inTexture.height);
			}
			else
			{
				Debug.LogError("[NORVATECStatusBarCoOwnerIconView][OnLoadedAvatarSucceed] Texture is null");
			}

			// The null check above only logs. Texture setup and the toggling of the icon objects
			// run in both cases.
			VRMeetingAvatarSnapshotManager
				.SetupAvatarTexture(inTexture, avatarIcon.material, inGenderIdx, inIsDefaultAvatar);
			// The avatar object and the default icon object are kept mutually exclusive here and
			// in the failure callback.
			avatarIconGo.SetActive(true);
			defaultAvatarIconGo.SetActive(false);
		}

		private void OnLoadedAvatarFailed(string inErrMsg)
		{
			Debug.LogError("[NORVATECStatusBarCoOwnerIconView][OnLoadedAvatarFailed] Err : " + inErrMsg);
			avatarIconGo.SetActive(false);
			defaultAvatarIconGo.SetActive(true);
		}

		public void SetUserName(string inName)
		{
			// Only stores the name; the hint text changes at the next SetupL10n call.
			coOwnerName = inName;
		}

		//==============================================================================
		// Variables
		//==============================================================================

		///// Object /////
		[SerializeField] private SpriteRenderer avatarIcon = null;
		[SerializeField] private GameObject	avatarIconGo = null;
		[SerializeField] private GameObject defaultAvatarIconGo = null;
		[SerializeField] private TextMeshProUGUI btnHintText = null;

		///// Value /////
		private string coOwnerName = "";
	}
}
