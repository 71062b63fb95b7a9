/*
 * Shows and hides the hand-made avatar debug menu's select and delete buttons by turning their
 * game objects on and off. This view only toggles their visibility.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The hand-made avatar debug menu: select, delete and close buttons.
    /// </summary>
    public class HandMadeAvatarDebugMenuView : MenuView
    {
        /// <summary>
        /// A hidden button is an inactive game object, so it gets no pointer events until it is
        /// shown again.
        /// </summary>
        [SerializeField]
        private InteractButton selectButton;

        [SerializeField]
        private InteractButton deleteButton;

        public void ShowSelectBtn()
        {
            selectButton.gameObject.SetActive(true);
        }

        public void HideSelectBtn()
        {
            selectButton.gameObject.SetActive(false);
        }

        public void ShowDeleteBtn()
        {
            deleteButton.gameObject.SetActive(true);
        }

        public void HideDeleteBtn()
        {
            deleteButton.gameObject.SetActive(false);
        }
    }
}
