using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu opened from another menu's button; Init prepares it after it is placed, UnInit before it is put away.
    /// OnDestroyCallback runs when it goes (the button that opened it returns to normal).
    /// </summary>
    public abstract class SubMenuController : MenuController
    {
        public Hand Hand { get; set; }

        public Action OnDestroyCallback { get; set; }

        public virtual void Init()
        {
        }

        public virtual void UnInit()
        {
        }

        /// <summary>The state of the button that opens this menu: clicked while the tablet holds it open.</summary>
        public virtual BtnState GetRelatedBtnState(GenieButtonReactType reactType, GameObject reactTargetMenuPrefab)
        {
            MenuController menu = null == MainMenuController.instance ? null : MainMenuController.instance.GetExistingMenuController(reactType, reactTargetMenuPrefab);
            return null != menu && menu.isActiveAndEnabled ? BtnState.Clicked : BtnState.Normal;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (null != OnDestroyCallback)
            {
                OnDestroyCallback();
            }
        }
    }
}
