namespace VRMeeting.NORVATEC.UI
{
    /// <summary>The status bar's control bars, as their indexes in NORVATECStatusBarBaseView.controlBars.</summary>
    public enum ControlBarType
    {
        Owner = 0,
        Requester = 1
    }
}
