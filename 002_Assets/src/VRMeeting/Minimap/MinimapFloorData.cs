using System;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// The building's floors as the minimap shows them: each floor's name and height range, and the area (x, z) that the
    /// floor images cover.
    /// </summary>
    [Serializable]
    public class MinimapFloorData
    {
        [Serializable]
        public class FloorData
        {
            public string FloorName;

            /// <summary>
            /// Lower bound, inclusive; MaxY is exclusive, so adjacent floors can share a boundary
            /// value.
            /// </summary>
            public float MinY;

            public float MaxY;
        }

        public FloorData[] Floors;

        public float MinX;

        public float MaxX;

        public float MinZ;

        public float MaxZ;
    }
}
