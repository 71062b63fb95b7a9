using UnityEngine;

namespace VRMeeting.Events.UI
{
    public class MenuFocusEvent
    {
        public readonly string menuName;

        public MenuFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }

    public class MenuLeaveFocusEvent
    {
        public readonly string menuName;

        public MenuLeaveFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }

    public class MenuItemSelectEvent
    {
        public MenuItemSelectEvent() { }
    }

    public class LobbySettingMenuCloseEvent
    {
        public LobbySettingMenuCloseEvent() { }
    }

    public class LoginSettingBackBtnClickEvent
    {
        public LoginSettingBackBtnClickEvent() { }
    }

    public class LanguageChangeEvent
    {
        public readonly string languageCode;

        public LanguageChangeEvent(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class GeneiButtonPressEvent
    {
    }

    public class CloseMainMenuEvent
    {
        public CloseMainMenuEvent() { }
    }

    public class RetrieveMainMenuEvent
    {
        public readonly Transform mainMenuTrans;

        public RetrieveMainMenuEvent(Transform mainMenuTrans)
        {
            this.mainMenuTrans = mainMenuTrans;
        }
    }

    public class SpectatorCameraActiveEvent
    {
        public readonly bool isActive;

        public SpectatorCameraActiveEvent(bool isActive)
        {
            this.isActive = isActive;
        }
    }
}
