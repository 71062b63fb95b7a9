/*
 * Sets the file-browser panel's localized title at Start and again after every settings-changed
 * event that the base class handles.
 */
using UnityEngine;
using TMPro;

namespace VRMeeting.NORVATEC.UI
{
	public class NORVATECStatusBarForFileBrowserView : NORVATECStatusBarBaseView
	{
		//==============================================================================
		// Inherit Methods
		//==============================================================================

		protected override void Start()
		{
			base.Start();
			SetupL10n();
		}

		protected override void OnNORVATECSettingsChangedEvent(Events.NORVATEC.NORVATECSettingsChangedEvent inEvent)
		{
			base.OnNORVATECSettingsChangedEvent(inEvent);
			// Runs for any setting, not only language, after the base handler has run.
			SetupL10n();
		}

		//==============================================================================
		// Methods
		//==============================================================================

		private void SetupL10n()
		{
			if (null != titleText)
			{
				// The text is disabled while its string is replaced and its mesh is forcibly
				// rebuilt, then it is enabled again with the new string's geometry.
				titleText.enabled = false;

				titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Panel_Title_FileBrowser");
				titleText.ForceMeshUpdate(true);

				titleText.enabled = true;
			}
		}
	}
}
