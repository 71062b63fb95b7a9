/*
 * SetupOrgItem rebuilds one item per organisation in the user's TALRATIX info, and each item
 * passes its org_id to the callback given to Initialize. Open then checks the matching item and
 * shows the list. The listener reads onSelectOrg only when pressed, so Initialize may come before
 * or after SetupOrgItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UsersProfile.UI
{
    /// <summary>
    /// The switch panel's organisation list (Item 1, Item 2, ...): the user's organisations, the current one checked; a
    /// click hands its id on.
    /// </summary>
    public class SelectOrgDialogCtrl : MonoBehaviour
    {
        [SerializeField] private GameObject orgItemPrefab;
        [SerializeField] private Transform itemRoot;

        private readonly List<SwitchBuildingItemController> orgItems = new List<SwitchBuildingItemController>();
        private Action<string> onSelectOrg;

        public bool IsOpen
        {
            get { return gameObject.activeSelf; }
        }

        public void Initialize(Action<string> onSelectOrg)
        {
            this.onSelectOrg = onSelectOrg;
        }

        public void SetupOrgItem()
        {
            foreach (SwitchBuildingItemController item in orgItems)
            {
                // Old items are destroyed first, so calling SetupOrgItem again does not duplicate
                // rows.
                Destroy(item.gameObject);
            }
            orgItems.Clear();

            foreach (TalratixOrgInfoBasic org in VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo.org)
            {
                SwitchBuildingItemController item = Instantiate(orgItemPrefab, itemRoot).GetComponent<SwitchBuildingItemController>();
                // Items are numbered from 1 in list order, so the third organisation becomes "Item
                // 3".
                item.name = "Item " + (orgItems.Count + 1);
                item.Initialize(org);
                // A local copy gives each listener its own id.
                string orgId = org.org_id;
                item.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => onSelectOrg?.Invoke(orgId));
                orgItems.Add(item);
            }
        }

        public void Open(string selectId)
        {
            foreach (SwitchBuildingItemController item in orgItems)
            {
                // If no item's Id equals selectId (null, for example), every item is left
                // unchecked.
                item.SetChecked(item.Id == selectId);
            }
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
