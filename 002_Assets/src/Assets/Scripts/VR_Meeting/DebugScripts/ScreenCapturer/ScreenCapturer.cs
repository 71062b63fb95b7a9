/*
 * Runs a debug spectator and screenshot tool for a multiplayer VR meeting. Awake creates a capture
 * camera and a free-flying spectator camera from prefabs supplied by VRMeetingDebugManager. Each
 * frame, Update polls keys from the assigned ScreenCapturerSetting and does nothing while Setting
 * is null. The keys toggle spectator mode, save square PNG screenshots, hide the self avatar, and
 * broadcast the spectator camera pose through VRMeetingMultiplayerManager. EventBus events from
 * other players create, move or destroy local visualization objects for their spectator cameras.
 * Room join events re-send the local pose so newcomers see it.
 */
using CommonComponent;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRAvatar;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SpectatorCamera;
using Multiplayer = VRMeeting.Multiplayer;
using Events = VRMeeting.Events;

namespace VRMeeting.DebugFunctions
{
	public class ScreenCapturer : MonoBehaviour
	{
		/// <summary>
		/// Entries are added by sender id when another player's show event arrives. They are
		/// removed by the hide event, by the leaving user's Profile.Id, or all together when the
		/// local player leaves.
		/// </summary>
		private Dictionary<string, GameObject> otherSpectatorCameraVisualizationDict = new Dictionary<string, GameObject>();
		private ScreenCapturerSetting setting;
		private Camera screenCaptureCamera;
		private Camera spectatorCamera;
		private CameraController spectatorCameraController;
		private VRAvatarRenderingFullBodyObject forcedRenderingFullAvatarHelper;
		/// <summary>
		/// Static so other code can read it. It is updated only when the toggle key is pressed and
		/// mirrors setting.UsingSpectatorCamera.
		/// </summary>
		public static bool IsSpectatorCameraEnabled = false;
		/// <summary>
		/// Prevents a second capture from starting while a screenshot coroutine is still running.
		/// </summary>
		private bool isCapturing;
        /// <summary>
        /// Takes effect only in spectator mode; leaving spectator mode restores culling but keeps
        /// this value for the next time.
        /// </summary>
        private bool isHideSelfAvatar;
        /// <summary>
        /// While true, the local spectator camera pose is re-sent whenever it moves and whenever
        /// someone joins.
        /// </summary>
        private bool isShowCameraVisToOthers;
        /// <summary>
        /// Pose at the end of the previous frame, used so a show message is sent only when the
        /// camera actually moved or rotated.
        /// </summary>
        private Vector3 prevCameraPosition;
        private Quaternion prevCameraRotation;
        /// <summary>
        /// Relative path, so it resolves against the process's current working directory.
        /// </summary>
        private static string ScreenshotFolder = "Screenshots";
        private static string ExtensionFileName = ".png";

		public ScreenCapturerSetting Setting
		{
			get => setting;
			set => setting = value;
		}
		
		private void Awake()
		{
			// Both cameras must exist before Update or the capture coroutine runs, and creating
			// them requires VRMeetingDebugManager.instance to be available.
			CreateCapturerCamera();
            CreateSpectatorCamera();
        }

        private void OnEnable()
		{
			EventBus.StartListeningEvent<OtherPlayerShowSpectatorCameraEvent>(OnOtherPlayerShowSpectatorCamera);
            EventBus.StartListeningEvent<OtherPlayerHideSpectatorCameraEvent>(OnOtherPlayerHideSpectatorCamera);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        private void OnDisable()
		{
            EventBus.StopListeningEvent<OtherPlayerShowSpectatorCameraEvent>(OnOtherPlayerShowSpectatorCamera);
            EventBus.StopListeningEvent<OtherPlayerHideSpectatorCameraEvent>(OnOtherPlayerHideSpectatorCamera);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            // Stops broadcasting when disabled, so other players don't keep a stale visualization
            // of this camera.
            if (isShowCameraVisToOthers)
            {
                isShowCameraVisToOthers = false;
                HideSpectatorCameraToOthers();
            }
        }

        private void Update()
		{
			if (setting == null)
				return;

			if (UnityEngine.Input.GetKeyDown(setting.ToggleSpectatorCameraKey))
			{
				// Turning on enables the spectator camera and its controller and applies the
				// current hide-self choice. Turning off disables both, stops forcing full-avatar
				// rendering, clears culling and stops broadcasting.
				setting.UsingSpectatorCamera = !setting.UsingSpectatorCamera;
				IsSpectatorCameraEnabled = setting.UsingSpectatorCamera;

				spectatorCamera.enabled = setting.UsingSpectatorCamera;
                spectatorCameraController.enabled = setting.UsingSpectatorCamera;
				// The VRMeetingMirror component added in CreateSpectatorCamera is enabled only in
				// spectator mode when the self avatar is not hidden.
				forcedRenderingFullAvatarHelper.enabled = setting.UsingSpectatorCamera ? !isHideSelfAvatar : false;
				VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
				if (selfAvatar != null && selfAvatar.avatarController != null)
				{
					selfAvatar.avatarController.IsForceCullingAllMeshes = setting.UsingSpectatorCamera ? isHideSelfAvatar : false;
                }
				if (isShowCameraVisToOthers && !setting.UsingSpectatorCamera)
				{
                    isShowCameraVisToOthers = false;
                    HideSpectatorCameraToOthers();
                }
                if (VRSystem.instance != null && VRSystem.instance.HmdManager != null)
                {
                    // Tells the HMD manager whether the spectator view is active, if the VR system
                    // is present.
                    VRSystem.instance.HmdManager.IsSpectatorViewActive = setting.UsingSpectatorCamera;
                }
                EventBus.TriggerEvent(new Events.UI.SpectatorCameraActiveEvent(setting.UsingSpectatorCamera));
			}

			// A press during an unfinished capture is ignored inside CaptureCameraScreen.
			if (setting.EnableScreenCapturer && UnityEngine.Input.GetKeyDown(setting.ScreenCapturerKey))
			{
				CaptureCameraScreen();
			}

			if (UnityEngine.Input.GetKeyDown(setting.ShowSpectatorCameraVisKey))
			{
				// Showing requires spectator mode, whereas the hide key below sends a hide message
				// even when nothing was being shown.
				if (setting.UsingSpectatorCamera)
				{
                    isShowCameraVisToOthers = true;
                    ShowSpectatorCameraToOthers();
                }
			}
			if (UnityEngine.Input.GetKeyDown(setting.HideSpectatorCameraVisKey))
			{
                isShowCameraVisToOthers = false;
                HideSpectatorCameraToOthers();
            }

            if (UnityEngine.Input.GetKeyDown(setting.SetSpectatorCameraTransformToHmdKey))
			{
				if (setting.UsingSpectatorCamera)
				{
					// Snaps the spectator camera to the headset pose. This happens only in
					// spectator mode and when the head object exists.
					if (VRSystem.instance != null && VRSystem.instance.HmdManager != null
                        && VRSystem.instance.HmdManager.CameraHeadObj != null)
					{
						Transform hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                        spectatorCamera.transform.position = hmdTransform.position;
                        spectatorCamera.transform.rotation = hmdTransform.rotation;
                    }
				}
			}

			if (UnityEngine.Input.GetKeyDown(setting.HideSelfAvatarKey))
			{
				if (setting.UsingSpectatorCamera)
				{
					VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
					if (selfAvatar != null && selfAvatar.avatarController != null)
					{
						// The flag flips only if the self avatar and its controller exist, so a
						// press with no avatar changes nothing.
						isHideSelfAvatar = !isHideSelfAvatar;
						selfAvatar.avatarController.IsForceCullingAllMeshes = isHideSelfAvatar;
						forcedRenderingFullAvatarHelper.enabled = !isHideSelfAvatar;
					}
				}
			}

			Vector3 curCameraPosition = spectatorCamera.transform.position;
			Quaternion curCameraRotation = spectatorCamera.transform.rotation;
			// On the frame the show key is pressed, the message has already been sent once, so it
			// is sent again here only if the pose also changed that frame.
			if (isShowCameraVisToOthers)
			{
				if (curCameraPosition != prevCameraPosition || curCameraRotation != prevCameraRotation)
				{
					ShowSpectatorCameraToOthers();
				}
			}
			// Updated every frame even when not broadcasting, so starting a broadcast compares
			// against the latest pose.
			prevCameraPosition = spectatorCamera.transform.position;
			prevCameraRotation = spectatorCamera.transform.rotation;
		}

		private void ShowSpectatorCameraToOthers()
		{
			Multiplayer.VRMeetingMultiplayerManager.instance.SendShowSpectatorCameraMessage(spectatorCamera.transform);
		}

		private void HideSpectatorCameraToOthers()
		{
            Debug.Log("[ScreenCapturer::HideSpectatorCameraToOthers]");
            Multiplayer.VRMeetingMultiplayerManager.instance.SendHideSpectatorCameraMessage();        
		}

		private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
		{
			if (isShowCameraVisToOthers)
			{
                ShowSpectatorCameraToOthers();
			}
        }

		private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
		{
            // Destroys this user's visualization if one is present, then removes the entry;
            // unknown users are ignored.
            if (otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.user.Profile.Id))
			{
				GameObject visObj = otherSpectatorCameraVisualizationDict[theEvent.user.Profile.Id];
				if (visObj != null)
				{
                    Destroy(visObj);
                }
				otherSpectatorCameraVisualizationDict.Remove(theEvent.user.Profile.Id);
			}
        }

		private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
		{
			if (isShowCameraVisToOthers)
			{
				ShowSpectatorCameraToOthers();
			}
		}

		private void OnPlayerLeftRoom(PlayerLeftRoomEvent theEvent)
		{
			// When the local player leaves the room, every remote camera visualization is
			// destroyed and the dictionary is emptied.
			foreach (var pair in otherSpectatorCameraVisualizationDict)
			{
				if (pair.Value != null)
				{
					Destroy(pair.Value);
				}
			}
			otherSpectatorCameraVisualizationDict.Clear();
        }

        private void OnOtherPlayerShowSpectatorCamera(OtherPlayerShowSpectatorCameraEvent theEvent)
        {
            // A known sender's existing object is moved in place. The first message from a sender
            // instantiates the prefab, names it with the id and stores it.
            if (otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.senderId))
            {
				var visObj = otherSpectatorCameraVisualizationDict[theEvent.senderId];
				visObj.transform.position = theEvent.cameraPosition;
                visObj.transform.rotation = theEvent.cameraRotation;
            }
            else
            {
                Debug.Log("[ScreenCapturer::OnOtherPlayerShowSpectatorCamera] Create camera vis for sender id: " + theEvent.senderId);
                GameObject visObj = Instantiate(VRMeetingDebugManager.instance.SpectatorCameraVisualizationPrefab);
                visObj.name = "SpectatorCameraVis-" + theEvent.senderId;
                visObj.transform.position = theEvent.cameraPosition;
                visObj.transform.rotation = theEvent.cameraRotation;
                otherSpectatorCameraVisualizationDict.Add(theEvent.senderId, visObj);
            }

        }

        private void OnOtherPlayerHideSpectatorCamera(OtherPlayerHideSpectatorCameraEvent theEvent)
        {
            Debug.Log("[ScreenCapturer::OnOtherPlayerHideSpectatorCamera] Sender id: " + theEvent.senderId);
            // Does nothing for a sender without a visualization.
            if (otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.senderId))
            {
                var visObj = otherSpectatorCameraVisualizationDict[theEvent.senderId];
				if (visObj != null)
				{
                    Destroy(visObj);
                }
                otherSpectatorCameraVisualizationDict.Remove(theEvent.senderId);
            }
        }

		private void CreateCapturerCamera()
		{
			GameObject cameraObj = Instantiate(VRMeetingDebugManager.instance.ScreenCaptureCameraPrefab);
			// Parented under this object, so it is kept with this component's GameObject.
			cameraObj.transform.parent = transform;
			screenCaptureCamera = cameraObj.GetComponent<Camera>();
		}
		
		private void CreateSpectatorCamera()
		{
			GameObject cameraObj = Instantiate(VRMeetingDebugManager.instance.SpectatorCameraPrefab);
			cameraObj.transform.parent = transform;

			spectatorCamera = cameraObj.GetComponent<Camera>();

            // Both added components start disabled and are enabled only by the spectator toggle in
            // Update.
            forcedRenderingFullAvatarHelper = cameraObj.AddComponent<VRMeetingMirror>();
			forcedRenderingFullAvatarHelper.enabled = false;

			spectatorCameraController = cameraObj.AddComponent<CameraController>();
			spectatorCameraController.enabled = false;
        }

		private void CaptureCameraScreen()
		{
			if (isCapturing) return;

			// File names use a local timestamp down to the second, and the folder is created on
			// demand before the coroutine writes into it.
			var dateTimeString = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
			var fileName = "screenshot_" + dateTimeString;

			if (!Directory.Exists(ScreenshotFolder))
			{
				Directory.CreateDirectory(ScreenshotFolder);
			}

			Debug.Log("[ScreenCapturer] Capture screen at " + dateTimeString);

			StartCoroutine(CaptureScreenshotCoroutine(fileName));
		}

		private IEnumerator CaptureScreenshotCoroutine(string fileName)
		{
			// The whole render-encode-write sequence runs synchronously in the first step. Only
			// the wait for the file to appear can span frames, and isCapturing stays true until
			// then.
			isCapturing = true;

			var fileNameWithEx = fileName + ExtensionFileName;

			// Square target with side ScreenshotResolution and a 24-bit depth buffer; the
			// Texture2D below matches its size.
			RenderTexture renderTexture = new RenderTexture(setting.ScreenshotResolution, setting.ScreenshotResolution, 24);
			renderTexture.name = "ScreenCapturer.renderTexture";

			Texture2D screenshot = new Texture2D(setting.ScreenshotResolution, setting.ScreenshotResolution, TextureFormat.RGB24, false);
			screenshot.name = $"ScreenCapturer.texture2D";

			// Setup the camera for screenshot
			screenCaptureCamera.targetTexture = renderTexture;
			// Uses the spectator camera pose in spectator mode, otherwise the main camera pose.
			screenCaptureCamera.transform.position = setting.UsingSpectatorCamera ?
				spectatorCamera.transform.position : Camera.main.transform.position;
			screenCaptureCamera.transform.rotation = setting.UsingSpectatorCamera ?
				spectatorCamera.transform.rotation : Camera.main.transform.rotation;
			// Main vertical FOV multiplied by aspect: for example, 60 degrees at 16:9 gives about
			// 106.7 degrees for the square capture.
			screenCaptureCamera.fieldOfView = Camera.main.fieldOfView * Camera.main.aspect;

			// Take screenshot
			screenCaptureCamera.Render();
			// ReadPixels copies from the active RenderTexture, so this must be set before reading.
			RenderTexture.active = renderTexture;
			screenshot.ReadPixels(new Rect(0, 0,
				setting.ScreenshotResolution, setting.ScreenshotResolution), 0, 0);

			// Cleanup
			screenCaptureCamera.targetTexture = null;
			RenderTexture.active = null;
			// Pixels already sit in the Texture2D, so the render texture can be freed before PNG
			// encoding.
			Destroy(renderTexture);
			byte[] bytes = screenshot.EncodeToPNG();
			Destroy(screenshot);

			var screenshotPath = Path.Combine(ScreenshotFolder, fileNameWithEx);
			File.WriteAllBytes(screenshotPath, bytes);

			while (true)
			{
				// Polls each frame until the written file exists, then releases the capture guard.
				if (File.Exists(screenshotPath))
				{
					break;
				}

				yield return null;
			}

			isCapturing = false;
		}
	}
}
