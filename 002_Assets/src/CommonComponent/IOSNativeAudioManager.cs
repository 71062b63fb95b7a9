using UnityEngine;

namespace CommonComponent
{
    /// <summary>iOS's audio session (a device stand-in here): normal or conference-call mode, and the parameters it applies.</summary>
    public class IOSNativeAudioManager
    {
        private bool isConCallMode;

        public void SetNormalMode() => isConCallMode = false;

        public void SetConCallMode() => isConCallMode = true;

        public void UpdateNativeAudioParameter()
        {
            Debug.Log("[IOSNativeAudioManager][UpdateNativeAudioParameter] conference call: " + isConCallMode);
        }
    }
}
