using CommonComponent;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A message for the user: the menu's title and the text of a localization key.
    /// </summary>
    public class MessageMenuController : MenuController
    {
        private MessageMenuView messageMenuView;

        protected override void SetMenuView(MenuView view)
        {
            messageMenuView = view as MessageMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            messageMenuView.ChangeLanguage();
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        public void SetMessage(string localizationKey)
        {
            messageMenuView.SetMessage(localizationKey);
        }
    }
}
