/*
 * Fills a poster's default portal button with one room entry per organisation meeting whose deep
 * link equals the given URI. The URI and button are stored first; the list is rebuilt only when
 * the business manager's meeting retrieval succeeds, and failures are just logged.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>
    /// A portal poster: its normal button holds the versions of the space its deep link names (the organisation's rooms of
    /// that deep link).
    /// </summary>
    public class AltatroDeeplinkPosterUiHelper : MonoBehaviour
    {
        /// <summary>
        /// Read when the callback runs, so a second call before then changes which meetings match.
        /// </summary>
        private string deepLink;

        public AltatroCustomSceneOpenPortalUiHelper NormalBtn { get; private set; }

        public void SetCustomSceneDeepLink(AltatroCustomSceneOpenPortalUiHelper defaultHelper, AltatroCustomSceneOpenPortalUiHelper openHelper, Vector3 position, Vector3 rotation, string uri, Texture2D posterTexture, string posterTitle, Transform posterRoot)
        {
            deepLink = uri;
            NormalBtn = defaultHelper;
            VRMeetingAltatroForBusinessManager business = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance;
            business.RetrieveOrgMeetings(() =>
            {
                // Cleared first so each retrieval replaces the entries; with no match the list
                // stays empty.
                NormalBtn.Data.Clear();
                foreach (OrgMeetingAndTypeModel meeting in business.OrgMeetings)
                {
                    if (meeting.deepLink == deepLink)
                    {
                        NormalBtn.Data.Add(new AltatroSuperAppPortalModel { RoomId = meeting.roomId, RoomToken = meeting.roomToken, sceneKey = meeting.customScene, OpenOnPosition = position, OpenOnRotation = rotation });
                    }
                }
            }, (string error) => Debug.LogError("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink] " + error));
        }
    }
}
