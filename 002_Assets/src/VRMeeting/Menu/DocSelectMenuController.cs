namespace VRMeeting.Menu
{
    /// <summary>
    /// The document selection menu (third-party legal information): opened over the settings, closed by its button.
    /// </summary>
    public class DocSelectMenuController : MenuController
    {
        private DocSelectMenuView docSelectMenuView;

        protected override void SetMenuView(MenuView view)
        {
            docSelectMenuView = view as DocSelectMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            docSelectMenuView.ChangeLanguage();
        }
    }
}
