/*
 * Builds one entry per room big screen the first time it is needed and keeps the entries across
 * openings, each entry showing either its Cast or its Uncast button. Casting hands the screen
 * index to the status bar controller and leaves Uncast on just that entry; uncasting shows Cast on
 * all of them. On each opening the shown button is read back from the parent content window, so
 * the menu follows the window's cast state rather than the last click.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATECBigScreen;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The status bar's sub menu of the room's big screens: one entry a screen (made from the template as the sub menu
    /// opens), its Cast button puts the window on that screen and its Uncast button takes it off again.
    /// </summary>
    public class NORVATECSelectCastScreenSubMenuController : MonoBehaviour
    {
        [SerializeField]
        private NORVATECStatusBarBaseController barController;
        // An entry of the list: children "Cast" and "Uncast", each an InteractButton.
        [SerializeField]
        private GameObject screenEntryTemplate;
        [SerializeField]
        private Transform screenEntryRoot;

        private readonly List<GameObject> screenEntries = new List<GameObject>();

        public void Show()
        {
            gameObject.SetActive(true);
            int tempBigScreenNumber = VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber();
            // Only adds entries, so a growing screen count gets new ones and entries already made
            // are never removed. With 3 screens and none made yet, Screen0 to Screen2 are created;
            // a later opening with 3 screens creates none.
            while (screenEntries.Count < tempBigScreenNumber)
            {
                // Declared inside the loop body, so each Cast listener captures its own screen
                // index.
                int tempIndex = screenEntries.Count;
                GameObject tempEntry = Instantiate(screenEntryTemplate, screenEntryRoot);
                tempEntry.name = "Screen" + tempIndex;
                tempEntry.SetActive(true);
                GetBtn(tempEntry, "Cast").OnPressedUpEvent.AddListener(() => OnCastBtnClick(tempIndex));
                GetBtn(tempEntry, "Uncast").OnPressedUpEvent.AddListener(OnUncastBtnClick);
                screenEntries.Add(tempEntry);
            }
            for (int i = 0; i < screenEntries.Count; i++)
            {
                // Assumes the bar belongs to a content window; a screen that window is cast to
                // shows Uncast, the others show Cast.
                bool tempCasting = ((VRMeeting.NORVATEC.UI.ContentWindow.NORVATECContentWindowBaseController)barController.ParentUiStackObj).IsCastingToBigScreen(i);
                ShowCastBtn(i, !tempCasting);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowCastBtn(int inScreenIndex)
        {
            ShowCastBtn(inScreenIndex, true);
        }

        public void SetCastToScreenBtnEnable(int inScreenIndex, bool inEnable)
        {
            GetBtn(screenEntries[inScreenIndex], "Cast").SetBtnEnable(inEnable);
        }

        public void SetCastToScreenBtnToNormal(int inScreenIndex)
        {
            GetBtn(screenEntries[inScreenIndex], "Cast").SetBtnToNormal();
        }

        /// <summary>Closes the sub menu: the bar's button opens it again.</summary>
        public void SwitchToOpenCastToScreenSubMenuBtn()
        {
            barController.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
        }

        private void OnCastBtnClick(int inScreenIndex)
        {
            barController.CastToBigScreen(inScreenIndex);
            // Casting to screen 1 of 3 leaves entries 0 and 2 on Cast and entry 1 on Uncast.
            for (int i = 0; i < screenEntries.Count; i++)
            {
                ShowCastBtn(i, i != inScreenIndex);
            }
        }

        private void OnUncastBtnClick()
        {
            barController.UncastFromBigScreen();
            for (int i = 0; i < screenEntries.Count; i++)
            {
                // Uncasting takes the window off its screen, so every entry offers Cast again.
                ShowCastBtn(i);
            }
        }

        /// <summary>
        /// Cast and Uncast are set opposite here, so each entry shows exactly one of them.
        /// </summary>
        private void ShowCastBtn(int inScreenIndex, bool inShowCast)
        {
            GetBtn(screenEntries[inScreenIndex], "Cast").gameObject.SetActive(inShowCast);
            GetBtn(screenEntries[inScreenIndex], "Uncast").gameObject.SetActive(!inShowCast);
        }

        private static InteractButton GetBtn(GameObject inEntry, string inName)
        {
            return inEntry.transform.Find(inName).GetComponent<InteractButton>();
        }
    }
}
