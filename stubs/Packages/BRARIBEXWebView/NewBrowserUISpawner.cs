// Stand-in for the browser plug-in's popup spawner: the popup web views a web view opened, newest last.
using System;
using System.Collections.Generic;

namespace BRARIBEXWebView
{
    public class NewBrowserUISpawner
    {
        private readonly List<WebView> popups = new List<WebView>();

        public event Action<WebView> popupCreated;

        public int PopupCount
        {
            get
            {
                popups.RemoveAll(p => p == null);
                return popups.Count;
            }
        }

        public WebView GetLastPopupWebView()
        {
            return PopupCount > 0 ? popups[popups.Count - 1] : null;
        }

        internal void Add(WebView popup)
        {
            popups.Add(popup);
            popupCreated?.Invoke(popup);
        }
    }
}
