using VRMeeting.NORVATEC.UI;

namespace VRMeeting.Events.NORVATEC.UI
{
    /// <summary>A window or panel of the UI stack took the focus (the others lose it).</summary>
    public class NORVATECSetFocusUiEvent
    {
        public readonly NORVATECUiStackObj uiObj;

        public NORVATECSetFocusUiEvent(NORVATECUiStackObj uiObj)
        {
            this.uiObj = uiObj;
        }
    }

    /// <summary>The tutorial cards of a window are to be hidden.</summary>
    public class NORVATECHideTargetUiTutorialCardEvent
    {
        public readonly NORVATECUiStackObj targetUi;

        public NORVATECHideTargetUiTutorialCardEvent(NORVATECUiStackObj targetUi)
        {
            this.targetUi = targetUi;
        }
    }
}
