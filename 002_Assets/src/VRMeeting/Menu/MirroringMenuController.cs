/*
 * Creates the two mirroring buttons at Start. When either is pressed, it builds that mirror menu
 * on first use, closes the other mirror if it exists, opens the pressed one and sets both button
 * states to match. Both mirror menus are kept after creation and reused on later presses.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's mirroring menu: its two buttons open the big-screen mirror or the web-view mirror in the menu,
    /// the pressed one shown clicked.
    /// </summary>
    public class MirroringMenuController : SubMenuController
    {
        private MirroringMenuView mirroringMenuView;

        private MenuController bigScreenMirrorMenu;

        private MenuController webViewMirrorMenu;

        protected override void SetMenuView(MenuView view)
        {
            mirroringMenuView = view as MirroringMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Start()
        {
            mirroringMenuView.CreateMirrorBigScreenBtn(OnMirrorBigScreenBtnPressed);
            mirroringMenuView.CreateMirrorWebviewBtn(OnMirrorWebviewBtnPressed);
        }

        private void OnMirrorBigScreenBtnPressed()
        {
            Debug.Log("[MirroringMenuController][OnMirrorBigScreenBtnPressed]");
            // The view creates the big-screen mirror menu only on the first press; later presses
            // reopen the same instance.
            if (null == bigScreenMirrorMenu)
            {
                bigScreenMirrorMenu = mirroringMenuView.CreateBigScreenMirrorMenu();
            }
            ShowMirror(bigScreenMirrorMenu, webViewMirrorMenu);
            mirroringMenuView.SetBigScreenButtonStateClicked();
            mirroringMenuView.SetWebviewButtonStateNormal();
        }

        private void OnMirrorWebviewBtnPressed()
        {
            Debug.Log("[MirroringMenuController][OnMirrorWebviewBtnPressed]");
            if (null == webViewMirrorMenu)
            {
                webViewMirrorMenu = mirroringMenuView.CreateWebViewMirrorMenu();
            }
            ShowMirror(webViewMirrorMenu, bigScreenMirrorMenu);
            mirroringMenuView.SetWebviewButtonStateClicked();
            mirroringMenuView.SetBigScreenButtonStateNormal();
        }

        /// <summary>
        /// The hidden mirror may not exist yet if its button was never pressed, hence the null
        /// check. The shown one is never null here, because each caller creates it first.
        /// </summary>
        private static void ShowMirror(MenuController shown, MenuController hidden)
        {
            if (null != hidden)
            {
                hidden.Close();
            }
            shown.Open();
        }
    }
}
