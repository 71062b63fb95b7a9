using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The preview images of the custom scenes the app ships (Resources/ScenePreviews/&lt;scene&gt;), by scene or UGC id.
    /// </summary>
    public class VRMeetingSceneImgManager : ManagerComponent<VRMeetingSceneImgManager>
    {
        private const string PreviewFolder = "ScenePreviews/";

        /// <summary>Hands the preview and the scene id to the callback; the preview is null when the scene has none.</summary>
        public void GetPreviewImgByCustomSceneOrUgcId(string sceneId, Action<Texture2D, string> callback)
        {
            Texture2D preview = string.IsNullOrEmpty(sceneId) ? null : Resources.Load<Texture2D>(PreviewFolder + sceneId);
            callback?.Invoke(preview, sceneId);
        }
    }
}
