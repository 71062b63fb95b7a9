using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>A custom scene's direct-link button: pressed, it opens its web address, or else launches its app.</summary>
    public class AltatroOpenSuperAppPortalUiHelper : MonoBehaviour
    {
        [SerializeField] private CustomSceneDirectLinkData directLinkData;

        public void SetupCustomSceneDirectLinkData(CustomSceneDirectLinkData linkData)
        {
            directLinkData = linkData;
        }

        public void OpenDirectLink()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OpenDirectLink] " + directLinkData.index);
            Application.OpenURL(string.IsNullOrEmpty(directLinkData.Uri) ? "market://launch?id=" + directLinkData.intentPackage : directLinkData.Uri);
        }
    }
}
