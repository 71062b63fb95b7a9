namespace VRMeeting.Events.ModelInteraction
{
    /// <summary>Marks a shared model as published by the room's creator (or not).</summary>
    public class NORVATECMakeModelIsRoomCreatorEvent
    {
        public readonly int id;
        public readonly bool isRoomCreator;

        public NORVATECMakeModelIsRoomCreatorEvent(int id, bool isRoomCreator)
        {
            this.id = id;
            this.isRoomCreator = isRoomCreator;
        }
    }
}
