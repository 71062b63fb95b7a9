/*
 * Events telling that another player's spectator camera appears at a world pose or disappears.
 * Both carry the sender's id, so a receiver can match one player's show with their hide.
 */
using UnityEngine;

namespace VRMeeting.Events.SpectatorCamera
{
    /// <summary>Another player shows their spectator camera at this pose.</summary>
    public class OtherPlayerShowSpectatorCameraEvent
    {
        public readonly string senderId;
        public readonly Vector3 cameraPosition;
        public readonly Quaternion cameraRotation;

        public OtherPlayerShowSpectatorCameraEvent(string senderId, Vector3 cameraPosition, Quaternion cameraRotation)
        {
            this.senderId = senderId;
            this.cameraPosition = cameraPosition;
            this.cameraRotation = cameraRotation;
        }
    }

    public class OtherPlayerHideSpectatorCameraEvent
    {
        /// <summary>
        /// The hide carries no pose, only the id.
        /// </summary>
        public readonly string senderId;

        public OtherPlayerHideSpectatorCameraEvent(string senderId)
        {
            this.senderId = senderId;
        }
    }
}
