/*
 * Keeps its view as a LanguageSelectionMenuView and holds menu focus on the EventBus, by
 * GameObject name, while enabled. It refreshes the view's language on each enable and creates no
 * model.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	public class LanguageSelectionMenuController : MenuController
	{
		private LanguageSelectionMenuView languageSelectionMenuView;

		protected override void SetMenuView(MenuView view)
		{
			languageSelectionMenuView = view as LanguageSelectionMenuView;
		}

		protected override void CreateMenuModel()
		{
		}

		private void OnEnable()
		{
			EventBus.TriggerEvent(new MenuFocusEvent(base.gameObject.name));
			languageSelectionMenuView.ChangeLanguage();
		}

		private void OnDisable()
		{
			EventBus.TriggerEvent(new MenuLeaveFocusEvent(base.gameObject.name));
		}
	}
}
