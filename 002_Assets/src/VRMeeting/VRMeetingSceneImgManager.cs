using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>The preview images of the scenes rooms use, by scene key (placeholder art under Resources/ScenePreviews).</summary>
    public class VRMeetingSceneImgManager : ManagerComponent<VRMeetingSceneImgManager>
    {
        public void GetPreviewImgByCustomSceneOrUgcId(string sceneKey, Action<Texture2D, string> onLoaded)
        {
            onLoaded(Resources.Load<Texture2D>("ScenePreviews/" + sceneKey), sceneKey);
        }
    }
}
