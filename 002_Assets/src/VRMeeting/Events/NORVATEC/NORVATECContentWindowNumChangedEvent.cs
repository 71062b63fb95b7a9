namespace VRMeeting.Events.NORVATEC
{
    /// <summary>The number of content windows in the room, or of the published ones, changed.</summary>
    public class NORVATECContentWindowNumChangedEvent
    {
        public NORVATECContentWindowNumChangedEvent() { }
    }
}
