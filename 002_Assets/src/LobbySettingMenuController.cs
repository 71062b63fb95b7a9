/*
 * While enabled, the lobby settings menu listens for LoginSettingBackBtnClickEvent and holds
 * focus. It routes language choices from LanguageSettings into the view, the visual quality text
 * and a LanguageChangeEvent. The back button, from either source, sends selection and close events
 * and then closes the menu. The legal-information button instantiates a document selection menu
 * once under thirdPartyLegalInfoMenuRoot and shows a waiting object until that menu reports it has
 * closed.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	public class LobbySettingMenuController : MenuController
	{
		[SerializeField]
		private LanguageSettings languageSettings;

		[SerializeField]
		private VisualQualitySettings visualQualitySettings;

		[SerializeField]
		private GameObject waitForRequestObj;

		[SerializeField]
		private Transform thirdPartyLegalInfoMenuRoot;

		private DocSelectMenuController docSelectMenuControllerMenuController;

		private LobbySettingMenuView lobbySettingMenuViewMenuView;

		protected override void SetMenuView(MenuView view)
		{
			lobbySettingMenuViewMenuView = view as LobbySettingMenuView;
		}

		protected override void CreateMenuModel()
		{
		}

		private void OnEnable()
		{
			// This subscription is paired with StopListeningEvent in OnDisable, so a disabled menu
			// does not react to the login-screen back button.
			CommonComponent.EventBus.StartListeningEvent<LoginSettingBackBtnClickEvent>(On2DUISettingBackBtnClick);
			EventBus.TriggerEvent(new MenuFocusEvent(base.gameObject.name));
			lobbySettingMenuViewMenuView.ChangeLanguage();
			languageSettings.SetInitLanguage();
			// The handler is assigned, not added, so re-enabling replaces it rather than stacking
			// copies.
			languageSettings.LanguageSelectedCallback = OnLanguageChanged;
		}

		private void OnDisable()
		{
			CommonComponent.EventBus.StopListeningEvent<LoginSettingBackBtnClickEvent>(On2DUISettingBackBtnClick);
			EventBus.TriggerEvent(new MenuLeaveFocusEvent(base.gameObject.name));
		}

		public void OnBackBtnClicked()
		{
			EventBus.TriggerEvent(new MenuItemSelectEvent());
			EventBus.TriggerEvent(new LobbySettingMenuCloseEvent());
			Close();
		}

		private void On2DUISettingBackBtnClick(LoginSettingBackBtnClickEvent nowEvent)
		{
			OnBackBtnClicked();
		}

		public void OnThirdPartyLegalInfoBtnClicked()
		{
			EventBus.TriggerEvent(new MenuItemSelectEvent());
			// The menu is created once and reused. If the prefab has no DocSelectMenuController,
			// the field stays null and the next click instantiates it again.
			if (null == docSelectMenuControllerMenuController)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.docSelectMenu, thirdPartyLegalInfoMenuRoot);
				docSelectMenuControllerMenuController = gameObject.GetComponent<DocSelectMenuController>();
			}
			if (docSelectMenuControllerMenuController != null)
			{
				waitForRequestObj.SetActive(true);
				DocSelectMenuController obj = docSelectMenuControllerMenuController;
				// Removing the handler before adding it keeps exactly one DisableWaitForRequestObj
				// subscription, however often the button is pressed.
				obj.CloseCompleteCallback = (Action)Delegate.Combine(Delegate.Remove(obj.CloseCompleteCallback, new Action(DisableWaitForRequestObj)), new Action(DisableWaitForRequestObj));
				docSelectMenuControllerMenuController.Open();
			}
		}

		private void DisableWaitForRequestObj()
		{
			Debug.Log("[LobbySettingMenuController] DisableWaitForRequestObj");
			waitForRequestObj.SetActive(false);
		}

		private void OnLanguageChanged(string languageCodeStr)
		{
			lobbySettingMenuViewMenuView.ChangeLanguage();
			visualQualitySettings.SetVisualQualityText();
			EventBus.TriggerEvent(new LanguageChangeEvent(languageCodeStr));
		}
	}
}
