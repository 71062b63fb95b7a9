/*
 * Fills the roles-and-permissions panel from event-bus replies. On Start it subscribes to the
 * host-list, per-member and room-status events, announces that it has opened, and then requests
 * the host list and the members' data. Each per-member update clears the rows and clones a
 * template row per member, wiring each button in a row to raise a lock event for the command named
 * by that button. The room button toggles based on the last room status received. Closing
 * announces the panel closed and destroys it, and OnDestroy removes the three listeners.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.HostControl;
using VRMeeting.Users;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// The host's roles-and-permissions panel: the room's hosts, its invitees and the user's own roles, and the members
    /// with a button per lock (a row per member, named by their id, its buttons by the HostControlCommand) and a button
    /// that locks or unlocks everything for the whole room.
    /// </summary>
    public class RolesAndPermissionsPanelController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text hostsText;

        [SerializeField]
        private TMP_Text inviteesText;

        [SerializeField]
        private TMP_Text selfRolesText;

        [SerializeField]
        private TMP_Text lockRoomText;

        [SerializeField]
        private Transform userList;

        [SerializeField]
        private GameObject userItemTemplate;

        /// <summary>
        /// Starts with every flag off, so the room button asks to lock until the first room-status
        /// event arrives.
        /// </summary>
        private HostControlStatusData roomStatus = new HostControlStatusData();

        private void Start()
        {
            EventBus.StartListeningEvent<TalratixHostControlResponseHostListEvent>(OnTalratixHostControlResponseHostListEvent);
            EventBus.StartListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateUiIndUserEvent);
            EventBus.StartListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
            // Listeners are added before the requests below, so a reply raised while these events
            // are being triggered still reaches this panel.
            EventBus.TriggerEvent(new RolesAndPermissionPanelOpenedEvent(this));
            EventBus.TriggerEvent(new TalratixHostControlRequestHostListEvent());
            EventBus.TriggerEvent(new HostControlRetrieveIndUserDataEvent());
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<TalratixHostControlResponseHostListEvent>(OnTalratixHostControlResponseHostListEvent);
            EventBus.StopListeningEvent<HostControlUpdateUiIndUserEvent>(OnHostControlUpdateUiIndUserEvent);
            EventBus.StopListeningEvent<HostControlUpdateUiRoomScaleBtnStatusEvent>(OnHostControlUpdateUiRoomScaleBtnStatusEvent);
        }

        public void OnCloseBtnClick()
        {
            Debug.Log("[RolesAndPermissionsPanelController][OnCloseBtnClick]");
            EventBus.TriggerEvent(new RolesAndPermissionPanelClosedEvent(this));
            Destroy(gameObject);
        }

        public void OnLockRoomBtnClick()
        {
            // Asks for the opposite of the room's mute flag: with isMute true the button asks to
            // unlock all, and with it false it asks to lock all. The button label set from the
            // same flag keeps the two in step.
            EventBus.TriggerEvent(new HostControlUiTriggerLockRoomAllEvent(!roomStatus.isMute));
        }

        private void OnTalratixHostControlResponseHostListEvent(TalratixHostControlResponseHostListEvent inEvent)
        {
            // Hosts appear in the order of the table's values, invitees in list order, and roles
            // as their string forms, each joined with commas.
            hostsText.text = string.Join(", ", inEvent.talratixHostTable.Values.Select(h => h.name));
            inviteesText.text = string.Join(", ", inEvent.inviteUserList.Select(u => u.name));
            selfRolesText.text = string.Join(", ", inEvent.selfRoleList);
        }

        private void OnHostControlUpdateUiRoomScaleBtnStatusEvent(HostControlUpdateUiRoomScaleBtnStatusEvent inEvent)
        {
            roomStatus = inEvent.statusData;
            // Example: a status with isMute true labels the button "Unlock all".
            lockRoomText.text = roomStatus.isMute ? "Unlock all" : "Lock all";
        }

        /// <summary>A row per member: their name and locks, and a button per lock that turns it over.</summary>
        private void OnHostControlUpdateUiIndUserEvent(HostControlUpdateUiIndUserEvent inEvent)
        {
            // The template lives under userList and is skipped so it can be cloned again. ToArray
            // takes a snapshot of the children before any are destroyed.
            foreach (Transform item in userList.Cast<Transform>().Where(t => t.gameObject != userItemTemplate).ToArray())
            {
                Destroy(item.gameObject);
            }
            foreach (KeyValuePair<string, HostControlIndividualUserData> userData in inEvent.individualUsersData)
            {
                // A member who is not online returns null here and is labelled by their id
                // instead.
                User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userData.Key);
                GameObject item = Instantiate(userItemTemplate, userList);
                item.name = userData.Key;
                item.SetActive(true);
                HostControlCommand[] locked = LockedCommands(userData.Value);
                // Example label: a member with Mute and LockShare set reads "<name>: Mute,
                // LockShare". With nothing locked there is no colon.
                item.GetComponentInChildren<TMP_Text>().text = (user != null ? user.Profile.Name : userData.Key) + (locked.Length > 0 ? ": " + string.Join(", ", locked) : string.Empty);
                foreach (Button button in item.GetComponentsInChildren<Button>())
                {
                    // Every Button in the row must be named exactly after a HostControlCommand
                    // member, because Enum.Parse throws on any other name.
                    HostControlCommand command = (HostControlCommand)System.Enum.Parse(typeof(HostControlCommand), button.name);
                    // The wanted state is fixed when the row is built: a locked command's button
                    // asks to unlock. It keeps asking that until the next update rebuilds the
                    // rows.
                    bool isLock = !userData.Value.IsLocked(command);
                    // command, isLock and userData are new on each iteration, so every listener
                    // captures its own member and command.
                    button.onClick.AddListener(() => EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(command, userData.Key, isLock)));
                }
            }
        }

        private static HostControlCommand[] LockedCommands(HostControlStatusData data)
        {
            // Checks each HostControlCommand in declaration order. None reads as false, so the
            // array lists only the set locks, in enum order.
            return ((HostControlCommand[])System.Enum.GetValues(typeof(HostControlCommand))).Where(data.IsLocked).ToArray();
        }
    }
}
