/*
 * Turns a press on a bulletin board into an agenda. It fetches the organisation's meetings and
 * keeps, as portals in a new view model, those whose bulletin tag equals the board's tag. It then
 * opens a single agenda instance on itself. The agenda reads the shown space through GetSpaceName
 * and the type checks, and steps through the portals with ShowNext and ShowPrev. All of these go
 * through CurrentMeeting, so a fetch that set viewModel must have completed first.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.Portal;
using VRMeeting.Data;

namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>
    /// A space bulletin's controller: pressed, it fetches the versions of the space its tag names (the organisation's
    /// rooms of that bulletin tag) and opens the space's agenda, which pages through them.
    /// </summary>
    public class AltatroBulletinController : MonoBehaviour
    {
        [SerializeField] private AltatroBulletinUIHelper uiHelper;
        [SerializeField] private GameObject agendaPrefab;

        /// <summary>
        /// Created from agendaPrefab on the first successful press and reused by later ones.
        /// </summary>
        private AltatroBulletinAgendaController agenda;

        public AltatroBulletinViewModel viewModel { get; private set; }

        public void OnClickBulletin()
        {
            Debug.Log("[AltatroBulletinController][OnClickBulletin] " + uiHelper.UITag);
            VRMeetingAltatroForBusinessManager business = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance;
            business.RetrieveOrgMeetings(() =>
            {
                // A fresh view model is built on every fetch, so the index starts at 0 and earlier
                // portals are dropped.
                viewModel = new AltatroBulletinViewModel();
                foreach (OrgMeetingAndTypeModel meeting in business.OrgMeetings)
                {
                    if (meeting.bulletinTag == uiHelper.UITag)
                    {
                        viewModel.portals.Add(new AltatroSuperAppPortalModel { RoomId = meeting.roomId, RoomToken = meeting.roomToken, sceneKey = meeting.customScene });
                    }
                }
                // When no meeting matches, this logs and stops before any agenda is created or
                // opened.
                if (viewModel.portals.Count == 0)
                {
                    Debug.LogError("[AltatroBulletinController][OnClickBulletin] no space of the tag " + uiHelper.UITag);
                    return;
                }
                if (agenda == null)
                {
                    agenda = Instantiate(agendaPrefab, transform).GetComponent<AltatroBulletinAgendaController>();
                }
                agenda.Open(this);
            }, (string error) => Debug.LogError("[AltatroBulletinController][OnClickBulletin] " + error));
        }

        public string GetSpaceName()
        {
            return CurrentMeeting().name;
        }

        public bool IsDynamicMeetingType()
        {
            return CurrentMeeting().orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC;
        }

        public bool IsPersistentMeetingType()
        {
            return CurrentMeeting().orgMeetingType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_PERSISTENT;
        }

        /// <summary>
        /// Clamps at the last portal: with 3 portals, index 2 stays 2.
        /// </summary>
        public void ShowNext()
        {
            viewModel.index = Mathf.Min(viewModel.index + 1, viewModel.portals.Count - 1);
        }

        public void ShowPrev()
        {
            viewModel.index = Mathf.Max(viewModel.index - 1, 0);
        }

        /// <summary>
        /// Looks the meeting up again by the shown portal's room token, so answers follow the
        /// manager's current data.
        /// </summary>
        private OrgMeetingAndTypeModel CurrentMeeting()
        {
            return ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(viewModel.portals[viewModel.index].RoomToken);
        }
    }

    /// <summary>The versions of a bulletin's space and the one shown.</summary>
    public class AltatroBulletinViewModel
    {
        public List<AltatroSuperAppPortalModel> portals = new List<AltatroSuperAppPortalModel>();

        public int index;

        public string GetFirstBulletinVersionName()
        {
            // Reads the portal at index, which need not be the first; an unknown token gives an
            // empty string.
            OrgMeetingAndTypeModel meeting = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(portals[index].RoomToken);
            return meeting != null ? meeting.versionInfo : string.Empty;
        }
    }
}
