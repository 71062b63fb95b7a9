using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;
using VRMeeting.UsersProfile;

namespace VRMeeting.Events.UsersProfile
{
    /// <summary>Open the user profile panel, or close it when it is open.</summary>
    public class OpenOrCloseUserProfilePanelEvent
    {
    }

    /// <summary>Open the switch-building panel on its own, or close it when it is open.</summary>
    public class OpenOrCloseSwitchBuildingPanelEvent
    {
    }

    /// <summary>Open the avatar web panel on its own, or close it when it is open.</summary>
    public class OpenOrCloseAvatarWebPanelEvent
    {
    }

    /// <summary>Place the door into a building of the organisation in front of the user.</summary>
    public class OpenContainerDoorEntryEvent
    {
        public readonly OrgMeetingAndTypeModel orgBuilding;

        public OpenContainerDoorEntryEvent(OrgMeetingAndTypeModel orgBuilding)
        {
            this.orgBuilding = orgBuilding;
        }
    }

    /// <summary>Ask for the user's organisation buildings and the building they are in (answered by ResponseUserOrgInfoDataEvent).</summary>
    public class RequestUserOrgInfoDataEvent
    {
    }

    /// <summary>Retrieve the user's organisation buildings and business-account info again, then answer.</summary>
    public class RequestRefreshUserOrgInfoDataEvent
    {
    }

    /// <summary>The user's organisation buildings (null without org data) and the building they are in.</summary>
    public class ResponseUserOrgInfoDataEvent
    {
        public readonly OrgMeetingAndTypeModels orgBuildings;
        public readonly TalratixSpaceInfoBasic locatedBuilding;

        public ResponseUserOrgInfoDataEvent(OrgMeetingAndTypeModels orgBuildings, TalratixSpaceInfoBasic locatedBuilding)
        {
            this.orgBuildings = orgBuildings;
            this.locatedBuilding = locatedBuilding;
        }
    }

    public class UserProfilePanelOpenEvent
    {
        public readonly UserProfilePanelController panel;

        public UserProfilePanelOpenEvent(UserProfilePanelController panel)
        {
            this.panel = panel;
        }
    }

    public class UserProfilePanelCloseEvent
    {
        public readonly UserProfilePanelController panel;

        public UserProfilePanelCloseEvent(UserProfilePanelController panel)
        {
            this.panel = panel;
        }
    }

    public class SwitchBuildingPanelOpenEvent
    {
        public readonly SwitchBuildingPanelController panel;

        public SwitchBuildingPanelOpenEvent(SwitchBuildingPanelController panel)
        {
            this.panel = panel;
        }
    }

    public class SwitchBuildingPanelCloseEvent
    {
        public readonly SwitchBuildingPanelController panel;

        public SwitchBuildingPanelCloseEvent(SwitchBuildingPanelController panel)
        {
            this.panel = panel;
        }
    }
}
