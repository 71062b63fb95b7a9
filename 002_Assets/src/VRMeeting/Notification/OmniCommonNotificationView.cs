using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Notification
{
    /// <summary>
    /// A common notification as shown: its icon, its message and, where one is given, its button; it goes after a few
    /// seconds unless it stays.
    /// </summary>
    public class OmniCommonNotificationView : MonoBehaviour
    {
        public enum NotificationIcon
        {
            None,
            Notice,
            Warning,
            Email,
        }

        /// <summary>The icons of Notice, Warning and Email, in the enum's order (None has none).</summary>
        [SerializeField] private GameObject[] icons;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text buttonText;
        [SerializeField] private float showSeconds = 5f;

        public void Show(CreateOmniCommonNotificationEvent notification)
        {
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].SetActive(i + 1 == (int)notification.icon);
            }
            messageText.text = notification.message;
            button.gameObject.SetActive(notification.onButtonClicked != null);
            if (notification.onButtonClicked != null)
            {
                buttonText.text = notification.buttonText;
                button.onClick.AddListener(notification.onButtonClicked.Invoke);
            }
            if (!notification.isStaying)
            {
                Destroy(gameObject, showSeconds);
            }
        }
    }
}
