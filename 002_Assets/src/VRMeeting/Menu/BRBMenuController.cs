using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Users;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The be-right-back menu, in front of the user while they are away (the tablet stays closed meanwhile); its back
    /// button sets them online again and closes it.
    /// </summary>
    public class BRBMenuController : MonoBehaviour
    {
        [SerializeField] private float menuDistance = 1f;

        private void Start()
        {
            MenuUtil.MoveInFrontOfPlayer(transform, menuDistance);
            EventBus.TriggerEvent(new BRBMenuOpenEvent());
        }

        public void OnBackBtnClick()
        {
            Debug.Log("[BRBMenuController][OnBackBtnClick]");
            VRMeetingDataManager.instance.UsersData.SetMyStatus(UserStatus.Online);
            EventBus.TriggerEvent(new BRBMenuCloseEvent());
            Destroy(gameObject);
        }
    }
}
