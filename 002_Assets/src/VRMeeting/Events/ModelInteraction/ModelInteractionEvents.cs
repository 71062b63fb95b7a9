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

    /// <summary>A model is taken under interaction (the model menu acts on it), with its kind and the scale it was loaded at.</summary>
    public class RegisterGeneralModelInteractionEvent
    {
        public readonly UnityEngine.GameObject model;
        public readonly bool isOriginalModel;
        public readonly float scaleFactor;

        public RegisterGeneralModelInteractionEvent(UnityEngine.GameObject model, bool isOriginalModel, float scaleFactor)
        {
            this.model = model;
            this.isOriginalModel = isOriginalModel;
            this.scaleFactor = scaleFactor;
        }
    }

    /// <summary>Holds (or lets go) the model's idle timer while a menu acts on it.</summary>
    public class LockInteractionIdleTimerEvent
    {
        public readonly UnityEngine.GameObject model;
        public readonly bool isLocked;

        public LockInteractionIdleTimerEvent(UnityEngine.GameObject model, bool isLocked)
        {
            this.model = model;
            this.isLocked = isLocked;
        }
    }
}
