using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// Where a custom scene's transfer button takes the user: a position and a rotation given as the x, y, z of its
    /// quaternion (w is the non-negative rest of the unit length).
    /// </summary>
    [Serializable]
    public class CustomSceneTransferData
    {
        public int index;
        public float destPositionX;
        public float destPositionY;
        public float destPositionZ;
        public float destRotationX;
        public float destRotationY;
        public float destRotationZ;
    }
}
