/*
 * Gives each menu a common lifecycle: Awake passes the first MenuView found among the children
 * (inactive ones included) to the subclass, then lets it build its model. Open and Close toggle
 * the menu's object and fire the completion callbacks.
 */
using System;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of every menu: finds its view, makes its model, opens and closes the menu's object.
    /// </summary>
    public abstract class MenuController : MonoBehaviour
    {
        public Action OpenCompleteCallback;

        public Action CloseCompleteCallback;

        protected virtual void Awake()
        {
            SetMenuView(GetComponentInChildren<MenuView>(true));
            CreateMenuModel();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected abstract void SetMenuView(MenuView view);

        protected abstract void CreateMenuModel();

        public virtual void Open()
        {
            gameObject.SetActive(true);
            OpenCompleteCallback?.Invoke();
        }

        public void Close()
        {
            Close(null);
        }

        public virtual void Close(Action closeCompleteCallback)
        {
            // The per-call callback runs before the shared CloseCompleteCallback, and both run
            // only after the object is inactive.
            gameObject.SetActive(false);
            closeCompleteCallback?.Invoke();
            CloseCompleteCallback?.Invoke();
        }
    }
}
