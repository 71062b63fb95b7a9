using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Sketchfab
{
    /// <summary>
    /// Models from Sketchfab. The Sketchfab service cannot be had here: a download is refused with an error (no code of
    /// the fragment gives a model a Sketchfab id, so nothing asks for one).
    /// </summary>
    public class SketchfabManager : MonoBehaviour
    {
        public static SketchfabManager instance;

        private void Awake()
        {
            instance = this;
        }

        public void DownloadModel(string sketchfabId, string sketchfabMetadata, Action<float> onProgress, Action onComplete, CallbackDefs.StringDelegate onError)
        {
            Debug.LogError("[SketchfabManager][DownloadModel] Sketchfab is not reachable, model " + sketchfabId);
            onError("Sketchfab is not reachable");
        }
    }
}
