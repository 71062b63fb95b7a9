namespace VRMeeting.PlacedObjects
{
    /// <summary>An object placed in the room, as the placed-objects panel lists it: its name, whether everyone sees it, and how to remove it.</summary>
    public abstract class PlacedObjectInfo
    {
        public readonly string objectName;
        public readonly bool isPublic;

        protected PlacedObjectInfo(string objectName, bool isPublic)
        {
            this.objectName = objectName;
            this.isPublic = isPublic;
        }

        /// <summary>Asks the object's owner to remove it from the room.</summary>
        public abstract void EmitRemoveEvent();
    }
}
