/*
 * A debug menu controller that holds menu focus on the EventBus while enabled and shows its view's
 * select and delete buttons again after avatar data results. Each of the four update and delete
 * result handlers logs the outcome, success or failure, and then shows both buttons. No menu model
 * is created.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	public class HandMadeAvatarDebugMenuController : MenuController
	{
		private HandMadeAvatarDebugMenuView debugMenuView;

		/// <summary>
		/// Focus is keyed by the GameObject name, and OnDisable sends the leave event with the same
		/// name.
		/// </summary>
		private void OnEnable()
		{
			EventBus.TriggerEvent(new MenuFocusEvent(base.gameObject.name));
		}

		private void OnDisable()
		{
			EventBus.TriggerEvent(new MenuLeaveFocusEvent(base.gameObject.name));
		}

		protected override void SetMenuView(MenuView view)
		{
			// The as-cast leaves debugMenuView null when the view is of any other type.
			debugMenuView = view as HandMadeAvatarDebugMenuView;
		}

		protected override void CreateMenuModel()
		{
		}

		public void OnCloseButtonClicked()
		{
			// Destroy takes effect at the end of the current frame after Close. OnDisable then
			// runs and releases focus.
			Close();
			Object.Destroy(base.gameObject);
		}

		public void OnSelectHandMadeAvatarButtonClicked()
		{
			Debug.LogError("[HandMadeAvatarDebugMenuController::OnSelectHandMadeAvatarButtonClicked] The function is empty!!!");
			debugMenuView.HideSelectBtn();
			debugMenuView.HideDeleteBtn();
		}

		public void OnDeleteHandMadeAvatarButtonClicked()
		{
			Debug.LogError("[HandMadeAvatarDebugMenuController::OnDeleteHandMadeAvatarButtonClicked] The function is empty!!!");
		}

		public void OnUpdateAvatarDataSucceeded()
		{
			Debug.Log("[HandMadeAvatarDebugMenuController::OnUpdateAvatarDataSucceeded]");
			debugMenuView.ShowSelectBtn();
			debugMenuView.ShowDeleteBtn();
		}

		public void OnUpdateAvatarDataFailed()
		{
			Debug.LogError("[HandMadeAvatarDebugMenuController::OnUpdateAvatarDataFailed]");
			debugMenuView.ShowSelectBtn();
			debugMenuView.ShowDeleteBtn();
		}

		public void OnDeleteAvatarDataSucceeded()
		{
			Debug.Log("[HandMadeAvatarDebugMenuController::OnDeleteAvatarDataSucceeded]");
			debugMenuView.ShowSelectBtn();
			debugMenuView.ShowDeleteBtn();
		}

		public void OnDeleteAvatarDataFailed()
		{
			Debug.LogError("[HandMadeAvatarDebugMenuController::OnDeleteAvatarDataFailed]");
			debugMenuView.ShowSelectBtn();
			debugMenuView.ShowDeleteBtn();
		}
	}
}
