using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The in-room keyboard's place: a keyboard that opens while the tablet is open takes the tablet's place
    /// (the tablet comes back when it closes). Comes before MainMenuDevice on its object, so that it sees the tablet first.
    /// </summary>
    public class InRoomKeyBoardSpawner : MonoBehaviour
    {
        public MainMenuController MainMenu { get; set; }

        public bool IsMainMenuOverriden { get; private set; }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<KeyboardEnableEvent>(OnKeyboardEnable);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<KeyboardEnableEvent>(OnKeyboardEnable);
        }

        private void OnKeyboardEnable(KeyboardEnableEvent theEvent)
        {
            IsMainMenuOverriden = null != MainMenu && MainMenu.isActiveAndEnabled;
        }
    }
}
