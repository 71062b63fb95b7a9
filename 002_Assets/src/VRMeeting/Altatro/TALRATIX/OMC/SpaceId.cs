using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body naming a space.
    /// </summary>
    [Serializable]
    public class SpaceId<T>
    {
        public T space_id;

        public SpaceId(T space_id)
        {
            this.space_id = space_id;
        }
    }
}
