using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body naming a building.
    /// </summary>
    [Serializable]
    public class BuildingId<T>
    {
        public T building_id;

        public BuildingId(T building_id)
        {
            this.building_id = building_id;
        }
    }
}
