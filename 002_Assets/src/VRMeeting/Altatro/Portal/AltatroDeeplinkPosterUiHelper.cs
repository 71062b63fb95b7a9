using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>A portal poster: its buttons open and close the portal to the space its deep link names.</summary>
    public class AltatroDeeplinkPosterUiHelper : MonoBehaviour
    {
        private Vector3 portalPosition;
        private Vector3 portalRotation;
        private string deepLink;

        public void SetCustomSceneDeepLink(AltatroCustomSceneOpenPortalUiHelper defaultHelper, AltatroCustomSceneOpenPortalUiHelper openHelper, Vector3 position, Vector3 rotation, string uri, Texture2D posterTexture, string posterTitle, Transform posterRoot)
        {
            portalPosition = position;
            portalRotation = rotation;
            deepLink = uri;
        }

        public void OpenDeepLinkPortal()
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][OpenDeepLinkPortal] " + deepLink + " at " + portalPosition + " " + portalRotation);
        }

        public void CloseDeepLinkPortal()
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][CloseDeepLinkPortal] " + deepLink);
        }
    }
}
