#if ENABLE_HTCVIVE_PLATFORM
using Broadcom1408;
#endif
using CommonComponent;
using Draw3D;
using JalveVik;
using Photon.Pun;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using VRMeeting.Cage;
using VRMeeting.Events;
using VRMeeting.Events.Bulletin;
using VRMeeting.Events.Log;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UserInterface;
using VRMeeting.PlatformNetworkSystem;
using LogManager = CommonComponent.LogManager;
using LogUploadResult = CommonComponent.LogManager.LogManager.UploadLogErrorCode;

namespace VRMeeting.NoneVR.UICanvas
{
    using Photon = global::Photon;

    public class CommonDebugInfo2DController : MenuController
    {
        // ----- UI Related -----
        private CommonDebugInfo2DView commonDebugInfo2DView;

        private FocusNativeAudioManager focusNativeAudioMgr;

        private bool isEnableDebug = false;
        private float CHECK_MOUSE_PERIOD = 2f;
        private float mousePressTimer = 0f;

        private float CHECK_FINGER_PERIOD = 2f;
        private float fingerTouchTimer = 0f;


        private int frameCount = 0;
        private float deltaTime = 0f;
        private float fps = 0f;
        private float updateRatePerSecond = 4f;
        private ulong fpsUpdaingCount = 0;
        private float checkTemperatureTimer = 1f;

        private float checkTargetFrameRateTimer = 1f;

        private float checkScreenResolutionTimer = 1f;

        private float checkAndroidAudioInfoTimer = 1f;

        private int temperature;

        private float voiceDetectionThreshold = 0.07f;

        private VRMeetingAudioMixerManager audioMixerManager;

        private AudioClip testAudioClip;
        private AudioClip tempAudioClip;

        protected override void CreateMenuModel()
        {
            
        }

        protected override void SetMenuView(MenuView view)
        {
            commonDebugInfo2DView = view as CommonDebugInfo2DView;
        }

        void OnEnable()
        {
#if !UNITY_EDITOR
            if (NativeAudioManager.instance != null && NativeAudioManager.instance.NativePlatform == NativeAudioPlatform.Android)
            {
                focusNativeAudioMgr = NativeAudioManager.instance.CurrentNativeAudioManager as FocusNativeAudioManager;
            }
#endif
            if (VRSystem.instance.IsNonVRMode == false)
            {
                // VR mode has no debug info now
                this.gameObject.SetActive(false);
            }
            EventBus.StartListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);
        }

        // Update is called once per frame
        void Update()
        {
            if (isEnableDebug == false)
            {
                CheckMouseClick();
                #if !UNITY_EDITOR && UNITY_ANDROID
                CheckFingerTouch();
                #endif
            }
            else
            {
                UpdateFps();
                UpdateScreenResolutionInfo();
#if !UNITY_EDITOR && UNITY_ANDROID
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (isEnableDebug == true)
                    {
                        UpdateAndroidAudioInfo();
                    }
                }
#endif
            }
        }

        private void CheckMouseClick()
        {
            Vector3 mousePosition = Input.mousePosition;
            if (mousePosition.x >= 0f && mousePosition.x <= 100f &&
                mousePosition.y >= 0f && mousePosition.y <= 100f)
            {
                if (Input.GetMouseButton(0) == true)
                {
                    mousePressTimer += Time.deltaTime;
                    if (mousePressTimer > CHECK_MOUSE_PERIOD)
                    {
                        Debug.Log("[CommonDebugInfo2DController] Enable debug info by mouse");
                        commonDebugInfo2DView.SetRootsVisible(true);
                        isEnableDebug = true;
                        UpdateWebRTCText();
                        UpdateAECText();
                        UpdateNoiseSuppressionText();
                        UpdateNoiseReduceText();
                        UpdateAGCText();
                        UpdateRotateSensitivityInfo();
                        commonDebugInfo2DView.UpdateAgoraInfo();
                        commonDebugInfo2DView.UpdateSendLogButtonText("SendLog");
                    }
                }
            }
            else
            {
                mousePressTimer = 0f;
            }
        }

        private void CheckFingerTouch()
        {
            if (Input.touchCount == 2)  // Check 2 fingers to avoid misoperation
            {
                int finger_two_count = 0;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    UnityEngine.Touch touch = UnityEngine.Input.GetTouch(i);
                    Vector3 touchPosition = touch.position;
                    if (touchPosition.x >= 0f && touchPosition.x <= 400 &&
                        touchPosition.y >= 0f && touchPosition.y <= 400)
                    {
                        finger_two_count += 1;
                    }
                }

                if (finger_two_count == 2)
                {
                    this.fingerTouchTimer += Time.deltaTime;
                    if (this.fingerTouchTimer > CHECK_FINGER_PERIOD)
                    {
                        Debug.Log("[CommonDebugInfo2DController] Enable debug info by finger");
                        commonDebugInfo2DView.SetRootsVisible(true);
                        isEnableDebug = true;
                        UpdateWebRTCText();
                        UpdateAECText();
                        UpdateNoiseSuppressionText();
                        UpdateNoiseReduceText();
                        UpdateAGCText();
                        UpdateRotateSensitivityInfo();
                        commonDebugInfo2DView.UpdateSendLogButtonText("SendLog");
                    }
                }
                else
                {
                    this.fingerTouchTimer = 0f;
                }
            }
            else
            {
                this.fingerTouchTimer = 0f;
            }
        }

        private void UpdateFps()
        {
            this.frameCount++;
            this.deltaTime += Time.deltaTime;
            if (this.deltaTime > (1f / updateRatePerSecond))
            {
                this.fps = this.frameCount / this.deltaTime;
                this.frameCount = 0;
                this.deltaTime -= (1f / updateRatePerSecond);
                this.fpsUpdaingCount++;
            }
            commonDebugInfo2DView.SetFpsInfo((int)(this.fps + 0.5f));

            if (this.checkTargetFrameRateTimer <= 0f)
            {
                commonDebugInfo2DView.UpdateTargetFrameRateText();
                this.checkTargetFrameRateTimer = 1f;
            }
            else
            {
                this.checkTargetFrameRateTimer -= Time.deltaTime;
            }
        }

        private void UpdateTemperature()
        {
            if (this.checkTemperatureTimer <= 0f)
            {
                commonDebugInfo2DView.UpdateTemperatureText(this.temperature.ToString());
                this.checkTemperatureTimer = 1f;
            }
            else
            {
                this.checkTemperatureTimer -= Time.deltaTime;
            }
        }

        private void UpdateScreenResolutionInfo()
        {
            if (this.checkScreenResolutionTimer <= 0f)
            {
                commonDebugInfo2DView.UpdateScreenResolutionText();
                this.checkScreenResolutionTimer = 1f;
            }
            else
            {
                this.checkScreenResolutionTimer -= Time.deltaTime;
            }
        }

        private void UpdateAndroidAudioInfo()
        {
            if (this.checkAndroidAudioInfoTimer <= 0f)
            {
                commonDebugInfo2DView.UpdateAndroidAudioModeText((int)focusNativeAudioMgr.GetMode());
                commonDebugInfo2DView.UpdateAndroidSpeakerModeText(focusNativeAudioMgr.IsSpeakerOn());
                commonDebugInfo2DView.UpdateAndroidHeadsetModeText(focusNativeAudioMgr.IsHeadsetOn());
                commonDebugInfo2DView.UpdateAndroidHeadsetHasMicText(focusNativeAudioMgr.IsHeadsetHasMic());
                this.checkAndroidAudioInfoTimer = 1f;
            }
            else
            {
                this.checkAndroidAudioInfoTimer -= Time.deltaTime;
            }
        }

        public void OnDebugQualityHighClick()
        {
            ChangeQualityLevel(VisualQuality.High);
        }

        public void OnDebugQualityMidClick()
        {
            ChangeQualityLevel(VisualQuality.Mid);
        }

        public void OnDebugQualityLowClick()
        {
            ChangeQualityLevel(VisualQuality.Low);
        }

        private void ChangeQualityLevel(VisualQuality quality)
        {
            Debug.Log("[CommonDebugInfo2DController::ChangeQualityLevel] quality:" + quality);
            QualityUtils.SetVisualQuality(quality);
            NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(quality);
            commonDebugInfo2DView.UpdateAntiAliasText();
            commonDebugInfo2DView.UpdateTargetFrameRateText();

            // Update image quality at once
            OnlineRoomStateCanvasController onlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
            if (onlineRoomStateCanvasController != null)
            {
                onlineRoomStateCanvasController.UpdateTextureParamByQuality(quality);
            }
        }

        public void HideDebugInfoButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::HideDebugInfoButtonClick] Hide debug info");
            isEnableDebug = false;
            commonDebugInfo2DView.SetRootsVisible(false);
            commonDebugInfo2DView.UpdateMicListText("");
        }

        public void OnResetPersonalInfoButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnResetPersonalInfoButtonClick]");
            string fullpath = string.Format("{0}/{1}", Application.persistentDataPath, "ReleaseVersion.t");
            if (File.Exists(fullpath))
            {
                File.Delete(fullpath);
            }
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.Reset();
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation = false;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.ClosedUploadFileHint = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(OnSaveDataComplete);
        }

        private void OnSaveDataComplete(bool successful)
        {
            Debug.Log("[CommonDebugInfo2DController::OnSaveDataComplete] Successful: " + successful);
            if (successful)
            {
                // Clear critical data to restart app from start
                Application.Quit(); // Restart will make getting data from headset failed.
            }
        }

        public void FindCamerasButtonClick()
        {
            Camera[] cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
            if (cameras != null)
            {
                Debug.Log("[CommonDebugInfo2DController::FindCamerasButtonClick] Count: " + cameras.Length);
                int enabledCount = 0;
                for (int i = 0; i < cameras.Length; ++i)
                {
                    if (cameras[i] != null)
                    {
                        GameObject go = cameras[i].gameObject;
                        if (cameras[i].enabled)
                        {
                            ++enabledCount;
                        }
                        Debug.LogFormat("i:{0}, name:{1}, enabled:{2}, activeHierarchy:{3}", i, go.name, cameras[i].enabled, go.activeInHierarchy);
                    }
                }

                commonDebugInfo2DView.UpdateCameraCountText(cameras.Length + "-" + enabledCount);
            }
        }

        public void ToggleCameraRigCameraButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleCameraRigCameraButtonClick]");
            if (VRSystem.instance == null || VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return;
            }
            Camera camera = VRSystem.instance.HmdManager.CameraHeadObj.GetComponentInChildren<Camera>();
            if (camera != null)
            {
                camera.enabled = !camera.enabled;
            }
        }

        public void ToggleViewerModeUguiCameraButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::TempCameraDisableButtonClick]");
            OnlineRoomStateCanvasController stateCanvasController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (stateCanvasController == null || stateCanvasController.ViewCamera == null)
            {
                return;
            }
            stateCanvasController.ViewCamera.enabled = !stateCanvasController.ViewCamera.enabled;
        }

        public void OnAudioNormalButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnAudioNormalButtonClick]");
#if !UNITY_EDITOR
            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr.SetMode(FocusNativeAudioManager.AudioMode.ModeNormal);
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(false);
            }
#endif
        }

        public void OnAudioCommunicationButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnAudioCommunicationButtonClick]");
#if !UNITY_EDITOR
            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(true);
                focusNativeAudioMgr.SetMode(FocusNativeAudioManager.AudioMode.ModeInCommunication);
                focusNativeAudioMgr.SetSwitchAudioModeLogicActive(false);
            }
#endif
        }

        public void OnSpeakerOnButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnSpeakerOnButtonClick]");
#if !UNITY_EDITOR
            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSpeakerOn(true);
            }
#endif
        }

        public void OnSpeakerOffButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnSpeakerOffButtonClick]");
#if !UNITY_EDITOR
            if (focusNativeAudioMgr != null)
            {
                focusNativeAudioMgr.SetSpeakerOn(false);
            }
#endif
        }

        public void ToggleWebRTCComponentButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleWebRTCComponentButtonClick]");
            GameObject go = null;
            if (Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                go = Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.gameObject;
            }
            
            if (go != null)
            {
                Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = go.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
                if (webRtcDsp == null)
                {
                    webRtcDsp = go.AddComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
                    webRtcDsp.VAD = false;
                }
                else
                {
                    bool enabled = webRtcDsp.enabled;
                    webRtcDsp.enabled = !enabled;
                }
            }
            UpdateWebRTCText();
        }

        private void UpdateWebRTCText()
        {
            Debug.Log("[CommonDebugInfo2DController::UpdateWebRTCText]");
            OnlineRoomStateCanvasController commandPostController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (commandPostController == null)
            {
                return;
            }
            bool enabled = false;
            if (Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder != null)
            {
                Photon.Voice.Unity.WebRtcAudioDsp webRtcDsp = Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.GetComponent<Photon.Voice.Unity.WebRtcAudioDsp>();
                if (webRtcDsp != null)
                {
                    enabled = webRtcDsp.enabled;
                }
            }
            commonDebugInfo2DView.UpdateWebRtcText(enabled.ToString());
        }

        public void ToggleAECButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleAECButtonClick]");
            OnlineRoomStateCanvasController commandPostController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (commandPostController == null)
            {
                return;
            }
            if (VRMeetingVoiceChatManager.instance.IsAECEnabled() == true)
            {
                VRMeetingVoiceChatManager.instance.EnableAEC(false);
            }
            else
            {
                VRMeetingVoiceChatManager.instance.EnableAEC(true);
            }
            UpdateAECText();
        }

        private void UpdateAECText()
        {
            OnlineRoomStateCanvasController commandPostController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (commandPostController == null)
            {
                return;
            }
            if (VRMeetingVoiceChatManager.instance.IsAECEnabled() == true)
            {
                commonDebugInfo2DView.UpdateAECText("on");
            }
            else
            {
                commonDebugInfo2DView.UpdateAECText("off");
            }
        }

        public void ToggleNoiseSuppressionButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleNoiseSuppressionButtonClick]");
            OnlineRoomStateCanvasController commandPostController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (commandPostController == null)
            {
                return;
            }
            if (VRMeetingVoiceChatManager.instance.IsNoiseSuppressionEnabled() == true)
            {
                VRMeetingVoiceChatManager.instance.EnableNoiseSuppression(false);
            }
            else
            {
                VRMeetingVoiceChatManager.instance.EnableNoiseSuppression(true);
            }
            UpdateNoiseSuppressionText();
        }

        private void UpdateNoiseSuppressionText()
        {
            Debug.Log("[CommonDebugInfo2DController::UpdateNoiseSuppressionText]");
            OnlineRoomStateCanvasController commandPostController = GameObject.FindObjectOfType<OnlineRoomStateCanvasController>();
            if (commandPostController == null)
            {
                return;
            }
            if (VRMeetingVoiceChatManager.instance.IsNoiseSuppressionEnabled() == true)
            {
                commonDebugInfo2DView.UpdateNoiseSuppressionText("on");
            }
            else
            {
                commonDebugInfo2DView.UpdateNoiseSuppressionText("off");
            }
        }

        public void ToggleNoiseReduceButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleNoiseReduceButtonClick]");
            CommonComponent.VoiceChat.NoiseReducerProcessor.enableNoiceReducer = !CommonComponent.VoiceChat.NoiseReducerProcessor.enableNoiceReducer;
            UpdateNoiseReduceText();
        }

        private void UpdateNoiseReduceText()
        {
            Debug.Log("[CommonDebugInfo2DController::UpdateNoiseReduceText]");
            if (CommonComponent.VoiceChat.NoiseReducerProcessor.enableNoiceReducer == true)
            {
                commonDebugInfo2DView.UpdateNoiseReduceText("on");
            }
            else
            {
                commonDebugInfo2DView.UpdateNoiseReduceText("off");
            }
        }

        public void ToggleAGCButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::ToggleAGCButtonClick]");
            if (VRMeetingVoiceChatManager.instance.IsAGCEnabled() == true)
            {
                VRMeetingVoiceChatManager.instance.EnableAGC(false);
            }
            else
            {
                VRMeetingVoiceChatManager.instance.EnableAGC(true);
            }
            UpdateAGCText();
        }

        private void UpdateAGCText()
        {
            if (VRMeetingVoiceChatManager.instance.IsAGCEnabled() == true)
            {
                commonDebugInfo2DView.UpdateAGCText("on");
            }
            else
            {
                commonDebugInfo2DView.UpdateAGCText("off");
            }
        }

        public void SetHookVolumeKey(bool value)
        {
            Debug.Log(String.Format("[CommonDebugInfo2DController::SetHookVolumeKey] value:{0}", value));
        }

        private VRMeetingAudioMixerManager GetAudioMixerManager()
        {
            if (this.audioMixerManager == null)
            {
                this.audioMixerManager = UnityEngine.Object.FindObjectOfType(typeof(VRMeetingAudioMixerManager)) as VRMeetingAudioMixerManager;
            }
            return this.audioMixerManager;
        }

        private void TestAudio(string mixerGroupName)
        {
            var audioMixerManager = GetAudioMixerManager();
            if (audioMixerManager == null)
            {
                Debug.LogError("[CommonDebugInfo2DController::TestAudio] Can't find audio mixer manager");
                return;
            }
            if (testAudioClip == null)
            {
                testAudioClip = Resources.Load<AudioClip>("Audios/SFX/InMeeting/Event_TeleportFast_Sound");
            }
            // create go
            GameObject audio3DObj = new GameObject();
            audio3DObj.transform.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            AudioSource audioSorce = audio3DObj.AddComponent<AudioSource>();
            // Find mixer
            if (!string.IsNullOrEmpty(mixerGroupName))
            {
                AudioMixerGroup mixerGroup = audioMixerManager.GetMixerGroup(mixerGroupName);
                audioSorce.outputAudioMixerGroup = mixerGroup;
            }
            // Load a short audio clip
            audioSorce.clip = testAudioClip;
            audioSorce.Play();
            // Destroy
            GameObject.Destroy(audio3DObj, testAudioClip.length + 1f);
        }

        public void OnSound2DButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnSound2DButtonClick]");
            var mixerGroupName = "Sound2D";
            TestAudio(mixerGroupName);
            commonDebugInfo2DView.UpdateSound2DButtonText(VRMeetingAudioMixerManager.instance.GetVolume(mixerGroupName));
        }

        public void OnAudio3DButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnAudio3DButtonClick]");
            var mixerGroupName = "Audio3D";
            TestAudio(mixerGroupName);
            commonDebugInfo2DView.UpdateAudio3DButtonText(VRMeetingAudioMixerManager.instance.GetVolume(mixerGroupName));
        }

        public void OnAudioTestButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnAudioTestButtonClick]");
            TestAudio("");
        }

        public void OnSfxButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnSfxButtonClick]");
            EventBus.TriggerEvent<DebugAudioSfxEvent>(new DebugAudioSfxEvent());
        }

        public void OnResetAudioSettingConfigureButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnResetAudioSettingConfigureButtonClick]");
            AudioSettings.Reset(AudioSettings.GetConfiguration());
        }

        public void OnMicrophoneRecordingManagerStartButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnMicrophoneRecordingManagerStartButtonClick]");
            MicrophoneRecording.MicrophoneRecordingManager.StartRecording("");
        }

        public void OnMicrophoneRecordingManagerStopButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnMicrophoneRecordingManagerStopButtonClick]");
            MicrophoneRecording.MicrophoneRecordingManager.StopRecording();
        }

        public void OnBraribexIosUpdateSpeakerButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnBraribexIosUpdateSpeakerButtonClick]");
            var iosNativeAudioMgr = CommonComponent.NativeAudioManager.instance.CurrentNativeAudioManager as IOSNativeAudioManager;
            if (iosNativeAudioMgr != null)
            {
                iosNativeAudioMgr.UpdateNativeAudioParameter();
            }
            else
            {
                Debug.LogError("[CommonDebugInfo2DController::OnBraribexIosUpdateSpeakerButtonClick] Can't find native audio mgr.");
            }
        }

        public void OnBraribexIosSetNormalModeButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnBraribexIosSetNormalModeButtonClick]");
            var iosNativeAudioMgr = CommonComponent.NativeAudioManager.instance.CurrentNativeAudioManager as IOSNativeAudioManager;
            if (iosNativeAudioMgr != null)
            {
                iosNativeAudioMgr.SetNormalMode();
            }
            else
            {
                Debug.LogError("[CommonDebugInfo2DController::OnBraribexIosSetNormalModeButtonClick] Can't find native audio mgr.");
            }
        }

        public void OnBraribexIosSetConCallModeButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnBraribexIosSetConCallModeButtonClick]");
            var iosNativeAudioMgr = CommonComponent.NativeAudioManager.instance.CurrentNativeAudioManager as IOSNativeAudioManager;
            if (iosNativeAudioMgr != null)
            {
                iosNativeAudioMgr.SetConCallMode();
            }
            else
            {
                Debug.LogError("[CommonDebugInfo2DController::OnBraribexIosSetConCallModeButtonClick] Can't find native audio mgr.");
            }
        }

        public void OnMediaPlayerVolumeControl()
        {
            if (commonDebugInfo2DView != null)
            {
                var volumeStr = commonDebugInfo2DView.GetVideoInputFieldValue();
                var volume = 1f;
                if (!String.IsNullOrEmpty(volumeStr))
                {
                    volume = Convert.ToSingle(volumeStr);
                }
                Debug.Log(String.Format("[CommonDebugInfo2DController::OnMediaPlayerVolumeControl] value:{0}, final avlue:{1}", volumeStr, volume));
                IMediaPlayer[] mediaPlayers = UnityEngine.Object.FindObjectsOfType<JalveVik.IMediaPlayer>();
                for (int i = 0; i < mediaPlayers.Length; ++i)
                {
                    if (mediaPlayers[i] != null)
                    {
                        mediaPlayers[i].SetVolume(volume);
                    }
                }
            }
        }

        public void OnMediaPlayerInfoDumpClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnMediaPlayerInfoDumpClick]");
            IMediaPlayer[] mediaPlayers = UnityEngine.Object.FindObjectsOfType<JalveVik.IMediaPlayer>();
            for (int i = 0; i < mediaPlayers.Length; ++i)
            {
                if (mediaPlayers[i] != null)
                {
                    Debug.Log(String.Format("[CommonDebugInfo2DController::OnMediaPlayerInfoDumpClick] Time:{0}, info:{1}", Time.time, mediaPlayers[i].DebugString()));
                }
            }
        }

        public void OnMicListButtonClick()
        {
            string listInfo = "";
            int minFreq = 0;
            int maxFreq = 0;
            for (int i = 0; i < Microphone.devices.Length; ++i)
            {
                string deviceName = Microphone.devices[i];
                Microphone.GetDeviceCaps(deviceName, out minFreq, out maxFreq);
                listInfo += string.Format("{0}, isRecording:{1}, min:{2}, max:{3} \n", deviceName, Microphone.IsRecording(deviceName), minFreq, maxFreq);
            }
            AudioConfiguration config = AudioSettings.GetConfiguration();
            listInfo += string.Format("Config:({0}, {1}, {2}), time:{3}", config.speakerMode, config.sampleRate, config.dspBufferSize, AudioSettings.dspTime.ToString("f2"));
            Debug.Log("[CommonDebugInfo2DController::OnMicListButtonClick] value:" + listInfo);
            commonDebugInfo2DView.UpdateMicListText(listInfo);
        }

        public void OnRestartAudioSourceButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnRestartAudioSourceButtonClick]");
            VRMeetingVoiceChatManager.instance.RestartAudioSource();
        }
        
        public void OnChangeVoiceDetectThresholdButtonClick(bool isIncrease)
        {
            Debug.Log("[CommonDebugInfo2DController::OnChangeVoiceDetectThresholdButtonClick] " + voiceDetectionThreshold + ", " + isIncrease);
            if (isIncrease == true)
            {
                voiceDetectionThreshold += 0.01f;
            }
            else
            {
                voiceDetectionThreshold -= 0.01f;
            }
            VRMeetingVoiceChatManager.instance.SetVoiceDetectionThreshold(voiceDetectionThreshold);
            commonDebugInfo2DView.UpdateVoiceDetectThresholdText(voiceDetectionThreshold);
        }

        public void OnRestartOtherSpeakerButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnRestartOtherSpeakerButtonClick] ");
            VRMeetingVoiceChatManager.instance.RestartOtherSpeakers();
        }

        public void OnVoiceChatStartRecordingButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnVoiceChatStartRecordingButtonClick] ");
            VRMeetingVoiceChatManager.instance.StartRecording();
        }

        public void OnVoiceChatStopRecordingButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnVoiceChatStopRecordingButtonClick] ");
            VRMeetingVoiceChatManager.instance.StopRecording();
        }

        public void UsePhotonMic()
        {
            Debug.Log("[CommonDebugInfo2DController::UsePhotonMic] Set to default photon mic. Current using mic: " + MicrophoneRecording.MicrophoneRecordingManager.MicrophoneDeviceName);
            VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Native, true, "");
        }

        public void UseUnityFirstMic()
        {
            string micName = "";
            if (Microphone.devices.Length > 0)
            {
                micName = Microphone.devices[0];
            }
            Debug.Log("[CommonDebugInfo2DController::UseUnityFirstMic] Current using mic: " + micName);
            VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Custom, true, micName);
        }

        public void UseUnityLastMic()
        {
            string micName = "";
            if (Microphone.devices.Length > 0)
            {
                micName = Microphone.devices[Microphone.devices.Length - 1];
            }
            Debug.Log("[CommonDebugInfo2DController::UseUnityLastMic] Current using mic: " + micName);
            VRMeetingVoiceChatManager.instance.SetMicrophone(IVoiceChat.MicrophoneType.Custom, true, micName);
        }

        public void UseClipAsVoice()
        {
            Debug.Log("[CommonDebugInfo2DController::UseClipAsVoice]");
            if (tempAudioClip == null)
            {
                GameObject temp = GameObject.Find("Emoji_Clap");
                if (temp != null)
                {
                    var audioComp = temp.GetComponent<VRMeetingAudioComponent>();
                    if (audioComp != null)
                    {
                        if (audioComp.AudioClipResource != null)
                        {
                            AudioClip[] clips = audioComp.AudioClipResource.clips;
                            if (clips != null && clips.Length > 0)
                            {
                                tempAudioClip = clips[0];
                            }
                        }
                    }
                }
            }
            if (tempAudioClip != null)
            {
                Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.AudioClip = tempAudioClip;
                Photon.Voice.PUN.PunVoiceClient.Instance.PrimaryRecorder.SourceType = Photon.Voice.Unity.Recorder.InputSourceType.AudioClip;
            }
        }

        public void OnMobileStopAudioOutputClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnMobileStopAudioOutputClick]");
            AudioSettings.Mobile.StopAudioOutput();
        }

        public void OnMobileStartAudioOutputClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnMobileStartAudioOutputClick]");
            AudioSettings.Mobile.StartAudioOutput();
        }

        public void OnServerVersionWarningButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnServerVersionWarningButtonClick]");
            EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.All));
        }

        public void OnClientVersionWarningButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnClientVersionWarningButtonClick]");
            EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ClientVersion, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.All));
        }

        public void OnIconVersionWarningButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnIconVersionWarningButtonClick]");
            EventBus.TriggerEvent<NewLobbyVersionCheckEvent>(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.IconHint, VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.All));
        }

        public void OnBulletinBoardSuccessButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnBulletinBoardSuccessButtonClick]");
            EventBus.TriggerEvent<ReceiveBulletinBoardInfoEvent>(new ReceiveBulletinBoardInfoEvent(true, "abc", "Hello world"));
        }

        public void OnReleaseNoteButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnReleaseNoteButtonClick]");
            string version = VRMeeting.VRMeetingVersionControlManager.instance.ReleaseNoteVersion;
            string url = "https://docs.example/release-notes/meeting-app/meeting-app-" + version + "/";
            EventBus.TriggerEvent<ViewerModeCommonWebActiveEvent>(new ViewerModeCommonWebActiveEvent(true, url, null));
        }

        public void OnDumpDrawLineDataButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnDumpDrawLineDataButtonClick]");
            NORVATECDraw3DDevice norvatecDraw3DDevice = UnityEngine.Object.FindObjectOfType<NORVATECDraw3DDevice>();
            if (norvatecDraw3DDevice != null)
            {
                LineRenderer[] lineRenderers = norvatecDraw3DDevice.GetComponentsInChildren<LineRenderer>();
                for (int i = 0; i < lineRenderers.Length; ++i)
                {
                    int posCount = lineRenderers[i].positionCount;
                    Vector3[] posData = new Vector3[posCount];
                    lineRenderers[i].GetPositions(posData);
                    int lineId = lineRenderers[i].GetInstanceID();
                    for (int j = 0; j < posCount; ++j)
                    {
                        Debug.Log("LineID:" + lineId + ", i:" + j + ", " + posData[j].ToString("F6"));
                    }
                }
            }
        }

        public void OnSendLogButtonClick()
        {
            Debug.Log("[CommonDebugInfo2DController::OnSendLogButtonClick]");
            LogManager.LogManager.instance.UploadCurrentLog(true);
            commonDebugInfo2DView.UpdateSendLogButtonText("Sending");
        }

        private void OnLogUploadedStatus(LogUploadedStatusEvent theEvent)
        {
            Debug.Log("[CommonDebugInfo2DController::OnLogUploadedStatus] result:" + theEvent.errorCode);
            if (theEvent.errorCode == LogUploadResult.Successful)
            {
                commonDebugInfo2DView.UpdateSendLogButtonText(theEvent.ticketNumber.ToString());
            }
            else
            {
                commonDebugInfo2DView.UpdateSendLogButtonText(theEvent.errorCode.ToString());
            }
        }

        public void OnSelfieCameraButtonClick()
        {
            SpeakerCamDevice.IsFuncEnable = !SpeakerCamDevice.IsFuncEnable;
            Debug.Log("[CommonDebugInfo2DController::OnSelfieCameraButtonClick] IsFuncEnable:" + SpeakerCamDevice.IsFuncEnable);
        }

        public void OnRotateHorizontalSensitivityButtonClick(bool isIncrease)
        {
            NoneVRAvatarMoveController avatarMoveController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (avatarMoveController != null)
            {
                avatarMoveController.RotateSensitivityX += (isIncrease == true) ? 0.2f : -0.2f;
                commonDebugInfo2DView.UpdateRotateSensitivityXValue(avatarMoveController.RotateSensitivityX);
            }
        }

        public void OnRotateVerticalSensitivityButtonClick(bool isIncrease)
        {
            NoneVRAvatarMoveController avatarMoveController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (avatarMoveController != null)
            {
                avatarMoveController.RotateSensitivityY += (isIncrease == true) ? 0.2f : -0.2f;
                commonDebugInfo2DView.UpdateRotateSensitivityYValue(avatarMoveController.RotateSensitivityY);
            }
        }

        private void UpdateRotateSensitivityInfo()
        {
            NoneVRAvatarMoveController avatarMoveController = VRMeeting2DMenuManager.instance.GetComponentInChildren<NoneVRAvatarMoveController>();
            if (avatarMoveController != null)
            {
                commonDebugInfo2DView.UpdateRotateSensitivityXValue(avatarMoveController.RotateSensitivityX);
                commonDebugInfo2DView.UpdateRotateSensitivityYValue(avatarMoveController.RotateSensitivityY);
            }
        }

        public void SetTargetFrame(int value)
        {
            Debug.Log("[CommonDebugInfo2DController::SetTargetFrame] value:" + value);
            Application.targetFrameRate = value;
            commonDebugInfo2DView.UpdateTargetFrameRateText();
        }

        public void SetAgoraResolution720p()
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraResolution720p]");
                AgoraSetResolution(720 * 16 / 9, 720);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetAgoraResolution1080p()
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log("[CommonDebugInfo2DController::SetAgoraResolution1080p]");
                AgoraSetResolution(1080 * 16 / 9, 1080);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        private void AgoraSetResolution(int width, int height)
        {
            Debug.Log(String.Format("[CommonDebugInfo2DController::AgoraSetResolution] -- width: {0}, height:{1}", width, height));
            SyncImage.AgoraEngineInstance.SetVideoEncodeResolution(width, height);
        }

        public void SetAgoraBitrate(int value)
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log(String.Format("[CommonDebugInfo2DController::SetAgoraBitrate] value: {0}", value));
                SyncImage.AgoraEngineInstance.SetEncodeBitrate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetAgoraMinBitrate(int value)
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log(String.Format("[CommonDebugInfo2DController::SetAgoraMinBitrate] value: {0}", value));
                SyncImage.AgoraEngineInstance.SetEncodeMinBitrate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetEncodeFramerate(int value)
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log(String.Format("[CommonDebugInfo2DController::SetEncodeFramerate] value: {0}", value));
                SyncImage.AgoraEngineInstance.SetEncodeFramerate((Agora.Rtc.FRAME_RATE)value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }

        public void SetEncodeMinFramerate(int value)
        {
            if (commonDebugInfo2DView != null)
            {
                Debug.Log(String.Format("[CommonDebugInfo2DController::SetEncodeMinFramerate] value: {0}", value));
                SyncImage.AgoraEngineInstance.SetEncodeMinFramerate(value);
                commonDebugInfo2DView.UpdateAgoraInfo();
            }
        }
    }
}
