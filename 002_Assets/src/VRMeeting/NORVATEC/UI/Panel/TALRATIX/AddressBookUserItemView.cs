/*
 * Shows a user's display name and head icon. The icon downloads asynchronously at width 256. The
 * last requested url is kept so that a late download meant for an older url is ignored. An empty
 * url, or a failed download, shows the default sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A user's head icon (loaded from its url, the default until then) and display name.</summary>
    public class AddressBookUserItemView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI displayNameText;
        [SerializeField] private Image headIconImage;
        [SerializeField] private Sprite defaultHeadIconSprite;

        /// <summary>
        /// This is the most recently requested url, and the download callback compares against it.
        /// </summary>
        private string headIconUrl;

        public void SetDisplayName(string displayName)
        {
            AddressBookCommonUtils.SetText(displayNameText, displayName);
        }

        public void SetHeadIcon(string url)
        {
            // The url is stored before the empty check, so an empty url also makes any pending
            // download stale.
            headIconUrl = url;
            if (string.IsNullOrEmpty(url))
            {
                SetHeadIconToDefault();
                return;
            }
            VRMeetingImageDownloadManager.instance.DownloadImage(url, VRMeetingImageDownloadManager.ResizeLevel.Width_256, (downloadedUrl, texture) =>
            {
                // A download for an earlier url, for example from a row reused for another user,
                // is dropped. The null check covers an image that has already been destroyed.
                if (headIconImage != null && downloadedUrl == headIconUrl)
                {
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner (Vector2.zero).
                    headIconImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
                }
            }, downloadedUrl => SetHeadIconToDefault());
        }

        public void SetHeadIconToDefault()
        {
            if (headIconImage != null)
            {
                headIconImage.sprite = defaultHeadIconSprite;
            }
        }
    }
}
