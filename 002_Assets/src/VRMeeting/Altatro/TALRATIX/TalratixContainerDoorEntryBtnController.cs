using System.Collections;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Data;

namespace VRMeeting.Altatro.TALRATIX
{
    /// <summary>
    /// The door into a building of the organisation, with its name: once it can be clicked (it has opened), going through
    /// it takes the user to the building's room through a portal where the door stands.
    /// </summary>
    public class TalratixContainerDoorEntryBtnController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI buildingNameText;
        [SerializeField] private float openDoorSeconds = 1f;

        private OrgMeetingAndTypeModel buildingInfo;

        public void SetData(OrgMeetingAndTypeModel buildingInfo)
        {
            this.buildingInfo = buildingInfo;
            buildingNameText.text = buildingInfo.name;
        }

        public void WaitCanClickThenOnDoorBtnClick()
        {
            StartCoroutine(WaitCanClickThenClick());
        }

        private IEnumerator WaitCanClickThenClick()
        {
            yield return new WaitForSeconds(openDoorSeconds);
            OnDoorBtnClick();
        }

        public void OnDoorBtnClick()
        {
            Debug.Log("[TalratixContainerDoorEntryBtnController][OnDoorBtnClick] " + SyncStringUtils.GetHideString(buildingInfo.name, 3));
            AltatroSuperAppPortalModel portal = new AltatroSuperAppPortalModel
            {
                RoomId = buildingInfo.roomId,
                RoomToken = buildingInfo.roomToken,
                sceneKey = buildingInfo.customScene,
                OpenOnPosition = transform.position,
                OpenOnRotation = transform.rotation.eulerAngles
            };
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(portal, null));
        }
    }
}
