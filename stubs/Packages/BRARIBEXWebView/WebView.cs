// Stand-in for the maker's browser plug-in (BRARIBEXWebView.WebView): keeps the URL, the page's title (read from the page's <title>), the zoom and the popups; draws nothing and runs no script.
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace BRARIBEXWebView
{
    public class WebView : MonoBehaviour
    {
        public const string blankURL = "about:blank";

        private readonly NewBrowserUISpawner spawner = new NewBrowserUISpawner();
        private Action<string, string> urlChanged;

        public event EventHandler<string> titleChanged;
        public event EventHandler<float> zoomChanged;

        public string CurrentSetUrl { get; private set; } = blankURL;

        public string Title { get; private set; } = string.Empty;

        public float ZoomValue { get; private set; } = 1f;

        public void AddUrlChanged(Action<string, string> callback)
        {
            urlChanged += callback;
        }

        public void RemoveUrlChanged(Action<string, string> callback)
        {
            urlChanged -= callback;
        }

        /// <summary>Goes to the URL: the URL changes at once (no title yet), the title once the page is read.</summary>
        public void LoadURL(string url)
        {
            CurrentSetUrl = url;
            Title = string.Empty;
            urlChanged?.Invoke(url, Title);
            StartCoroutine(ReadTitle(url));
        }

        private IEnumerator ReadTitle(string url)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                Match title = Regex.Match(request.result == UnityWebRequest.Result.Success ? request.downloadHandler.text : string.Empty,
                    "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (url == CurrentSetUrl)
                {
                    Title = title.Success ? title.Groups[1].Value.Trim() : string.Empty;
                    titleChanged?.Invoke(this, Title);
                }
            }
        }

        public void Zoom(float zoom)
        {
            ZoomValue = zoom;
            zoomChanged?.Invoke(this, zoom);
        }

        /// <summary>A click on the page at a point of it (a point outside takes the page's focus away): nothing runs here.</summary>
        public void Click(Vector2 point)
        {
        }

        public bool HasPopup()
        {
            return spawner.PopupCount > 0;
        }

        public NewBrowserUISpawner GetNewBrowserUISpawner()
        {
            return spawner;
        }

        /// <summary>The page opens a URL in a new window (a link to a new tab): a popup web view beside this one.</summary>
        public WebView OpenPopup(string url)
        {
            WebView popup = new GameObject("Popup " + (spawner.PopupCount + 1)).AddComponent<WebView>();
            popup.transform.SetParent(transform.parent, false);
            spawner.Add(popup);
            popup.LoadURL(url);
            return popup;
        }
    }
}
