namespace VRMeeting
{
    /// <summary>
    /// Where the head stands in an avatar's full-body snapshot texture (UV centre and size), for icons cut from it.
    /// </summary>
    public static class AvatarSnapshotUtils
    {
        public const float MaleSnapshotHeadCenterU = 0.5f;

        public const float MaleSnapshotHeadCenterV = 0.86f;

        public const float FemaleSnapshotHeadCenterU = 0.5f;

        public const float FemaleSnapshotHeadCenterV = 0.84f;

        public const float SnapshotHeadScaleU = 0.25f;

        public const float SnapshotHeadScaleV = 0.25f;
    }
}
