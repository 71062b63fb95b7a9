using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The native audio routing of the platform the app runs on: the Android (Focus) or iOS manager; none on desktop
    /// platforms, whose audio needs no routing.
    /// </summary>
    public class NativeAudioManager : MonoBehaviour
    {
        public static NativeAudioManager instance;

        public NativeAudioPlatform NativePlatform { get; private set; }

        public object CurrentNativeAudioManager { get; private set; }

        private void Awake()
        {
            instance = this;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    NativePlatform = NativeAudioPlatform.Android;
                    CurrentNativeAudioManager = new FocusNativeAudioManager();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    NativePlatform = NativeAudioPlatform.IOS;
                    CurrentNativeAudioManager = new IOSNativeAudioManager();
                    break;
            }
            Debug.Log("[NativeAudioManager][Awake] platform: " + NativePlatform);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
