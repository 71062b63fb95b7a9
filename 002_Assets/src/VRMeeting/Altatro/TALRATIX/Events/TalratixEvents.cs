using UnityEngine;
using VRMeeting.Altatro.TALRATIX.UI;

namespace VRMeeting.Altatro.TALRATIX.Events
{
    /// <summary>A TALRATIX session (a meeting, a private talk) was created, or failed to be.</summary>
    public class TalratixCreateSessionCompleteNotificationEvent
    {
        public readonly string sessionType;
        public readonly bool isSuccess;

        public TalratixCreateSessionCompleteNotificationEvent(string sessionType, bool isSuccess)
        {
            this.sessionType = sessionType;
            this.isSuccess = isSuccess;
        }
    }

    /// <summary>Asks whether the guest may go back to the container space; the answer is a TalratixReturnIsGuestAndBackToContainerEvent.</summary>
    public class TalratixQueryIsGuestAndBackToContainerEvent
    {
    }

    /// <summary>Whether the guest may go back to the container space.</summary>
    public class TalratixReturnIsGuestAndBackToContainerEvent
    {
        public readonly bool isGuestAndAllowToContainer;

        public TalratixReturnIsGuestAndBackToContainerEvent(bool isGuestAndAllowToContainer)
        {
            this.isGuestAndAllowToContainer = isGuestAndAllowToContainer;
        }
    }

    /// <summary>A space bulletin's agenda panel opened or closed.</summary>
    public class TalratixBulletinAgendaUiVisibleEvent
    {
        public readonly GameObject uiObject;
        public readonly bool isVisible;

        public TalratixBulletinAgendaUiVisibleEvent(GameObject uiObject, bool isVisible)
        {
            this.uiObject = uiObject;
            this.isVisible = isVisible;
        }
    }

    /// <summary>Asks for the create-session panel at a place, filled with a session's data.</summary>
    public class TalratixShowCreateSessionUiEvent
    {
        public readonly Vector3 position;
        public readonly Vector3 rotation;
        public readonly TalratixDynamicSessionUiModel sessionUiModel;
        public readonly bool isEdit;

        public TalratixShowCreateSessionUiEvent(Vector3 position, Vector3 rotation, TalratixDynamicSessionUiModel sessionUiModel, bool isEdit)
        {
            this.position = position;
            this.rotation = rotation;
            this.sessionUiModel = sessionUiModel;
            this.isEdit = isEdit;
        }
    }

    /// <summary>The user entered a space of a building they are not a member of, as a guest.</summary>
    public class TalratixHandleGuestToContainerEvent
    {
    }
}
