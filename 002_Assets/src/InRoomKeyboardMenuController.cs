/*
 * Only keeps its view as an InRoomKeyboardMenuView. No model is built, and enabling or disabling
 * sends no focus events.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
	public class InRoomKeyboardMenuController : MenuController
	{
		private InRoomKeyboardMenuView inRoomKeyboardMenuView;

		protected override void SetMenuView(MenuView view)
		{
			inRoomKeyboardMenuView = view as InRoomKeyboardMenuView;
		}

		protected override void CreateMenuModel()
		{
		}

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}
	}
}
