using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>
    /// A portal to another room: the room, its token and password, its scene and where the portal opens.
    /// </summary>
    public class AltatroSuperAppPortalModel
    {
        public string RoomId;

        public string RoomToken;

        public string Password;

        public string sceneKey;

        public Vector3 OpenOnPosition;

        public Vector3 OpenOnRotation;
    }
}
