using System;
using UnityEngine;

namespace VRMeeting.DebugFunctions
{
    /// <summary>
    /// Keys and options of the debug screen capturer and spectator camera (the spectator camera moves by
    /// CameraController's own keys: arrows, E/Q, W/S/A/D, =/-, 1/2).
    /// </summary>
    [Serializable]
    public class ScreenCapturerSetting
    {
        public KeyCode ToggleSpectatorCameraKey = KeyCode.F5;
        public KeyCode ScreenCapturerKey = KeyCode.F6;
        public KeyCode ShowSpectatorCameraVisKey = KeyCode.F7;
        public KeyCode HideSpectatorCameraVisKey = KeyCode.F8;
        public KeyCode SetSpectatorCameraTransformToHmdKey = KeyCode.F9;
        public KeyCode HideSelfAvatarKey = KeyCode.F10;
        public bool UsingSpectatorCamera;
        public bool EnableScreenCapturer = true;
        public int ScreenshotResolution = 1024;
    }
}
