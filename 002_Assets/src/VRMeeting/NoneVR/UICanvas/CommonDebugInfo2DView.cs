/*
 * A debug view whose update methods each write one named entry into a sorted dictionary and then
 * rebuild the whole info text. Entries therefore appear one per line, ordered by name rather than
 * by call order. Calling a method again with the same name replaces that entry's value instead of
 * adding a line. The roots are shown or hidden together. The send-log label and the volume input
 * are read or written directly, outside the info text.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The debug panel of the desktop viewer: its roots (hidden until unlocked), one info text of "name: value" lines that the
    /// controller updates, the send-log button's label and the media volume input.
    /// </summary>
    public class CommonDebugInfo2DView : MenuView
    {
        /// <summary>
        /// All of these are toggled together by SetRootsVisible.
        /// </summary>
        [SerializeField] private GameObject[] roots;
        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private TextMeshProUGUI sendLogButtonText;
        [SerializeField] private TMP_InputField videoVolumeInputField;

        /// <summary>
        /// Keys are sorted with the default string comparer, which fixes the line order.
        /// </summary>
        private readonly SortedDictionary<string, string> info = new SortedDictionary<string, string>();

        public void SetRootsVisible(bool isVisible)
        {
            foreach (GameObject root in roots)
            {
                root.SetActive(isVisible);
            }
        }

        private void SetInfo(string name, string value)
        {
            // The indexer adds a new name or overwrites the existing one, so each name appears on
            // only one line.
            info[name] = value;
            // The whole text is rebuilt each time. For example, after SetFpsInfo(60) and a
            // 1920x1080 screen, it reads "FPS: 60" then "Screen: 1920x1080" on the next line.
            infoText.text = string.Join("\n", info.Select(item => item.Key + ": " + item.Value));
        }

        public void SetFpsInfo(int fps) => SetInfo("FPS", fps.ToString());

        public void UpdateTargetFrameRateText() => SetInfo("TargetFrameRate", Application.targetFrameRate.ToString());

        public void UpdateAntiAliasText() => SetInfo("AntiAlias", QualitySettings.antiAliasing.ToString());

        public void UpdateScreenResolutionText() => SetInfo("Screen", Screen.width + "x" + Screen.height);

        public void UpdateTemperatureText(string temperature) => SetInfo("Temperature", temperature);

        public void UpdateAndroidAudioModeText(int mode) => SetInfo("AudioMode", mode.ToString());

        /// <summary>
        /// Booleans appear as "True" or "False".
        /// </summary>
        public void UpdateAndroidSpeakerModeText(bool isOn) => SetInfo("Speaker", isOn.ToString());

        public void UpdateAndroidHeadsetModeText(bool isOn) => SetInfo("Headset", isOn.ToString());

        public void UpdateAndroidHeadsetHasMicText(bool hasMic) => SetInfo("HeadsetMic", hasMic.ToString());

        public void UpdateCameraCountText(string count) => SetInfo("Cameras", count);

        public void UpdateMicListText(string micList) => SetInfo("Microphones", micList);

        public void UpdateWebRtcText(string isOn) => SetInfo("WebRTC", isOn);

        public void UpdateAECText(string isOn) => SetInfo("AEC", isOn);

        public void UpdateNoiseSuppressionText(string isOn) => SetInfo("NoiseSuppression", isOn);

        public void UpdateNoiseReduceText(string isOn) => SetInfo("NoiseReduce", isOn);

        public void UpdateAGCText(string isOn) => SetInfo("AGC", isOn);

        /// <summary>
        /// One decimal place is shown, so -6 becomes "-6.0 dB". The decimal separator follows the
        /// current culture.
        /// </summary>
        public void UpdateSound2DButtonText(float volume) => SetInfo("Sound2D", volume.ToString("0.0") + " dB");

        public void UpdateAudio3DButtonText(float volume) => SetInfo("Audio3D", volume.ToString("0.0") + " dB");

        /// <summary>
        /// Two decimal places are shown, so 0.1 becomes "0.10".
        /// </summary>
        public void UpdateVoiceDetectThresholdText(float threshold) => SetInfo("VoiceDetectThreshold", threshold.ToString("0.00"));

        public void UpdateRotateSensitivityXValue(float value) => SetInfo("RotateSensitivityX", value.ToString("0.0"));

        public void UpdateRotateSensitivityYValue(float value) => SetInfo("RotateSensitivityY", value.ToString("0.0"));

        public void UpdateAgoraInfo()
        {
            // This builds a single line such as "1280x720, 2000 kbps (min 500), 30 fps (min 15)".
            // The frame rate is cast to int, so a fractional rate like 29.97 shows as 29.
            SetInfo("Agora", SyncImage.AgoraEngineInstance.EncodeWidth + "x" + SyncImage.AgoraEngineInstance.EncodeHeight + ", " + SyncImage.AgoraEngineInstance.EncodeBitrate
                + " kbps (min " + SyncImage.AgoraEngineInstance.EncodeMinBitrate + "), " + (int)SyncImage.AgoraEngineInstance.EncodeFramerate + " fps (min "
                + SyncImage.AgoraEngineInstance.EncodeMinFramerate + ")");
        }

        /// <summary>
        /// This label is not part of the sorted info text.
        /// </summary>
        public void UpdateSendLogButtonText(string text) => sendLogButtonText.text = text;

        /// <summary>
        /// Returns the raw input text without parsing it, so the caller must handle empty or
        /// non-numeric values.
        /// </summary>
        public string GetVideoInputFieldValue() => videoVolumeInputField.text;
    }
}
