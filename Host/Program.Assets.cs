// The start's share of 002_Assets: the managers, the headset rig, the devices, the debug objects, the login screen (signing
// in enters the room, leaving it unloads it), and a Canvas with the first screens and the sharing samples.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.StandIn;
using ExitGames.Client.Photon;
using VRMeeting;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;
using VRMeeting.DebugFunctions;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Caption;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.Note;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATEC.UI;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.NORVATEC.UI.Panel.TALRATIX;
using VRMeeting.Note;
using VRMeeting.ScreenCapture;
using VRMeeting.SessionState;
using Code = VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode;

namespace Host
{
    public static partial class Program
    {
        private const int WaitDialogSeconds = 30;

        /// <summary>Seconds the start's fade-in takes once the headset rig is built.</summary>
        public const float StartFadeInSeconds = 1f;

        static partial void JoinAssets()
        {
            VrMeetingWebServiceHelper.WebServiceUrl = BackendUrl + "/webservice";
            PeopleAroundYouListController.SampleHeadIconHost = BackendUrl + "/files/";
            WriteServerLocationConfig();
            Player.Describing -= DescribeInteractButton;
            Player.Describing += DescribeInteractButton;
            Player.Describing -= DescribeScreenFader;
            Player.Describing += DescribeScreenFader;
            InstantiateNamed("Managers/AssetsManagers", null);
            InstantiateNamed("Managers/VRSystem", null);
            FadeInWhenRigBuilt();
            new GameObject("ScreenCapturer").AddComponent<ScreenCapturer>().Setting = new ScreenCapturerSetting();
            InstantiateNamed("Debug/TestChangeLanguage", null);
            // The room the app enters once the user signs in, as the room scene would hold it (a custom-scene room its scene).
            InstantiateNamed("Menus/LoginMenu", null).GetComponent<LoginMenuController>().CloseCompleteCallback = EnterRoom;
            beforeRoom = null;
            EventBus.StartListeningEvent<StateToChangeEvent>(UnloadRoomScene);
            AddPolygonCountSample();

            GameObject canvasObj = GameObject.Find("Canvas") ?? new GameObject("Canvas", typeof(Canvas));
            Transform canvas = canvasObj.transform;
            KeyboardMenuController keyboard = InstantiateNamed("Menus/InRoomKeyboardMenu", canvas).GetComponentInChildren<KeyboardMenuController>(true);
            HeightInformationMenuController height = InstantiateNamed("Menus/HeightInformationMenu", canvas).GetComponent<HeightInformationMenuController>();
            AddressBookWaitDialogController waitDialog = InstantiateNamed("Menus/AddressBookWaitDialog", canvas).GetComponent<AddressBookWaitDialogController>();
            InstantiateNamed("UI/RoleLabel", canvas);
            InstantiateNamed("UI/NameCard", canvas);
            ViewerInRoomControlBarController controlBar = InstantiateNamed("UI/ViewerInRoomControlBar", canvas).GetComponent<ViewerInRoomControlBarController>();
            InstantiateNamed("UI/VRMeeting2DMenu", canvas);

            Transform launcher = new GameObject("Launcher").transform;
            launcher.SetParent(canvas, false);
            AddLauncherButton(launcher, "Keyboard", () => OpenKeyboard(keyboard));
            AddLauncherButton(launcher, "Height", () => OpenHeight(height));
            AddLauncherButton(launcher, "WaitDialog", () => OpenWaitDialog(waitDialog));
            AddLauncherButton(launcher, "AvatarDebug", () => InstantiateNamed("Menus/HandMadeAvatarDebugMenu", canvas));
            AddLauncherButton(launcher, "Snapshot", Snapshot);
            AddLauncherButton(launcher, "CloseNote", () => EventBus.TriggerEvent(new CloseCurrentNoteEvent()));
            AddLauncherButton(launcher, "CompositorFade", () => VRSystem.instance.StartCoroutine(CompositorFade()));
            AddLauncherButton(launcher, "PrefabSettings", () => VRSystem.instance.StartCoroutine(LoadPrefabSettings()));
            AddLauncherButton(launcher, "ViewerControlBar", controlBar.Open);
            // The meeting transcription's start and stop (MS13), whose control is not in the repo: for the room's hosts (its owners).
            AddLauncherButton(launcher, "StartTranscription", StartTranscription);
            AddLauncherButton(launcher, "StopTranscription", () => WithRoomHosts(hosts => EventBus.TriggerEvent(new CaptionStopMeetingEvent(hosts))));
            AddSharingSamples(launcher);
            JoinModels(canvas, launcher);
        }

        /// <summary>The room entered on sign-in: the tablet's, the profile's, the notes', the minimap's, the resource-capacity and the host-control devices, and the room's custom scene when its data names one.</summary>
        private static void EnterRoom()
        {
            beforeRoom = RootObjects();
            InstantiateNamed("Devices/MainMenuDevice", null);
            InstantiateNamed("Devices/UserProfileDevice", null);
            InstantiateNamed("Devices/MinimapDevice", null);
            GameObject noteDevice = new GameObject("NoteDevice");
            noteDevice.AddComponent<NoteDevice>();
            noteDevice.AddComponent<NoteDeviceControllerModelHelper>();
            InstantiateNamed("Devices/NORVATECStackUiDevice", null);
            new GameObject("ResourceCapacityDevice").AddComponent<ResourceCapacityDevice>();
            InstantiateNamed("Devices/HostControlDevice", null);
            string customScene = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene;
            if (!string.IsNullOrEmpty(customScene))
            {
                LoadCustomScene(customScene);
            }
        }

        /// <summary>Starts the meeting transcription for the room's hosts where the organisation's switch makes it available.</summary>
        private static void StartTranscription()
        {
            if (!CaptionManager.instance.IsMeetingAvailable())
            {
                Debug.Log("[Program][StartTranscription] the organisation has the meeting transcription off in this room");
                return;
            }
            WithRoomHosts(hosts => EventBus.TriggerEvent(new CaptionStartMeetingEvent(hosts)));
        }

        /// <summary>Asks the room's host control for the room's hosts and hands them on.</summary>
        private static void WithRoomHosts(Action<List<TalratixOwnerInfoBasic>> handOn)
        {
            Callback<TalratixHostControlResponseHostListEvent> answer = null;
            answer = theEvent =>
            {
                EventBus.StopListeningEvent(answer);
                handOn(theEvent.talratixHostTable.Values.ToList());
            };
            EventBus.StartListeningEvent(answer);
            EventBus.TriggerEvent(new TalratixHostControlRequestHostListEvent());
        }

        /// <summary>The root objects before the room was entered (none out of a room): what comes to the root in the room is the room's scene.</summary>
        private static GameObject[] beforeRoom;

        private static GameObject[] RootObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
        }

        /// <summary>Leaving the room for the lobby unloads the room's scene, as Unity unloads a scene's root objects: its devices, custom scene, windows and panels.</summary>
        private static void UnloadRoomScene(StateToChangeEvent theEvent)
        {
            if (theEvent.stateToTransit != (int)States.SceneLobby || beforeRoom == null)
            {
                return;
            }
            foreach (GameObject root in RootObjects().Except(beforeRoom))
            {
                UnityEngine.Object.Destroy(root);
            }
            beforeRoom = null;
        }

        /// <summary>
        /// What nothing in the repo raises or opens: a remote user's laser pen on the shared screen, the NORVATEC file
        /// browser panel, other members' content windows and the user's own web page window.
        /// </summary>
        private static void AddSharingSamples(Transform launcher)
        {
            AddLauncherButton(launcher, "LaserPen", () => EventBus.TriggerEvent(new MirrorLaserPenCursorEvent(true, null, new Vector2(0.75f, 0.5f), 7, "Bob")));
            AddLauncherButton(launcher, "LaserPenStop", () => EventBus.TriggerEvent(new DestroyMirrorCursorEvent(7)));
            AddLauncherButton(launcher, "FileBrowserPanel", () => UnityEngine.Object.FindObjectOfType<NORVATECStackUiDevice>().OpenFileBrowser());
            AddLauncherButton(launcher, "WebPage", OpenWebPageWindow);
            // the page opening a link in a new window (the web-view stand-in runs no page script)
            AddLauncherButton(launcher, "WebPagePopup", () => UnityEngine.Object.FindObjectOfType<NORVATECContentWindowWebPageActiveWebViewHandler>()
                .GetRootWebView().OpenPopup(WebPageUrl));
            // Another room member (Bob), for what comes to the user only from another member's client: the windows he
            // publishes (no movie window of the user's own opens in the repo) and his request for control.
            member = null;
            AddLauncherButton(launcher, "MemberPublishes", () => MemberPublishes("member-movie", "mov", "Intro.mp4", SharingFolder, 1f));
            AddLauncherButton(launcher, "MemberPublishesWebPage", () => MemberPublishes("member-web", "web", WebPageUrl, string.Empty, -1f));
            AddLauncherButton(launcher, "MemberRequestsControl", () =>
            {
                string me = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                PublishedContentWindowData window = UnityEngine.Object.FindObjectsOfType<NORVATECContentWindowBaseController>()
                    .Where(w => w.IsPublished && w.MyPublishedContentWindowData.ownerId == me).OrderByDescending(w => w.IsFocus).First().MyPublishedContentWindowData;
                MemberSends(Code.NORVATECRequestControlContentWindow, window.guid, window.ownerId, "acc-bob");
            });
        }

        /// <summary>Another user's client in the room (Bob), for what another user does to content windows.</summary>
        private static Photon.Realtime.LoadBalancingClient member;

        private static void MemberSends(Code code, params object[] content)
        {
            if (null == member)
            {
                member = new Photon.Realtime.LoadBalancingClient { UserId = "acc-bob", NickName = "Bob" };
                member.OpJoinOrCreateRoom(new Photon.Realtime.EnterRoomParams { RoomName = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId });
            }
            member.OpRaiseEvent((byte)code, content, new Photon.Realtime.RaiseEventOptions(), SendOptions.SendReliable);
        }

        /// <summary>A window the member publishes, as his room message gives it.</summary>
        private static void MemberPublishes(string guid, string contentType, string filename, string underFolder, float posX)
        {
            MemberSends(Code.NORVATECPublishContentWindow, JsonUtility.ToJson(new PublishedContentWindowData
            {
                guid = guid, ownerId = "acc-bob", ownerName = "Bob", contentType = contentType, filename = filename, underFolder = underFolder, posX = posX
            }));
        }

        private const string SharingFolder = "sharing/";

        /// <summary>The file host's web page that the start's web page windows show.</summary>
        private static string WebPageUrl
        {
            get { return BackendUrl + "/files/web/Welcome.html"; }
        }

        /// <summary>A web page window of the user's own (nothing in the repo opens one): in front of the view, at the file host's page.</summary>
        private static void OpenWebPageWindow()
        {
            NORVATECContentWindowBaseController window = InstantiateNamed("ContentWindows/WebPageWindow", null).GetComponent<NORVATECContentWindowBaseController>();
            NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(window.transform);
            window.SetupContent(new FileOpUiEvents.SingleFileData { name = WebPageUrl, underFolder = string.Empty }, null);
        }


        /// <summary>The scene loads behind a fade: covered until the headset rig is built, then uncovered (MS22).</summary>
        private static void FadeInWhenRigBuilt()
        {
            VRMeetingScreenFaderManager.instance.AddScreenFader(VRSystem.instance, 0f, StartFadeInSeconds);
            Callback<CameraRigBuiltEvent> fadeIn = null;
            fadeIn = theEvent =>
            {
                EventBus.StopListeningEvent(fadeIn);
                VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(VRSystem.instance);
            };
            EventBus.StartListeningEvent(fadeIn);
        }

        /// <summary>ServerLocationConfig.txt in StreamingAssets, its one location's OMC host at the backend.</summary>
        private static void WriteServerLocationConfig()
        {
            ServerLocationConfigSets config = new ServerLocationConfigSets
            {
                active = "local",
                serverSets = new[] { new ServerLocationConfigSets.ServerSet { location = "local", omcUrl = BackendUrl + "/business/admin_console/api/v1/" } }
            };
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ServerLocationConfig.txt"), JsonUtility.ToJson(config));
        }

        /// <summary>What show prints of an eye camera's fader: its alpha (1 covers the view).</summary>
        private static void DescribeScreenFader(GameObject go, StringBuilder line)
        {
            ScreenFader fader = go.GetComponent<ScreenFader>();
            if (fader != null)
            {
                line.Append(" [fade ").Append(fader.CurrentAlpha.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
            }
        }

        /// <summary>
        /// The screen-capture tool that the tablet's ScreenCapture button would open (the tool is not in the repo: the
        /// button's menu is empty): the tool opens, the main camera's view is captured, the tool closes.
        /// </summary>
        private static void Snapshot()
        {
            EventBus.TriggerEvent(new CreateScreenCaptureToolEvent());
            Camera camera = Camera.main;
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            camera.targetTexture = renderTexture;
            camera.Render();
            camera.targetTexture = null;
            EventBus.TriggerEvent(new ScreenCaptureEvent(renderTexture, ScreenCaptureMode.NormalMode));
            EventBus.TriggerEvent(new DestroyScreenCaptureToolEvent());
        }

        /// <summary>The SteamVR compositor's loading fade, out and in again (it fades only with a headset: VRSystem.HasVRDevice).</summary>
        private static IEnumerator CompositorFade()
        {
            yield return VRMeetingSteamVRCompositorController.instance.FadeOutToCompositor();
            Debug.Log("[Program][CompositorFade] faded out: " + VRMeetingSteamVRCompositorController.instance.IsFading);
            yield return VRMeetingSteamVRCompositorController.instance.FadeInFromCompositor();
            Debug.Log("[Program][CompositorFade] faded in: " + !VRMeetingSteamVRCompositorController.instance.IsFading);
        }

        /// <summary>Loads each group of prefab settings, three from Resources and the lobby's as an addressable asset.</summary>
        private static IEnumerator LoadPrefabSettings()
        {
            PrefabObjectInfo[] infos = new PrefabObjectInfo[4];
            foreach (PrefabSourceType type in Enum.GetValues(typeof(PrefabSourceType)))
            {
                string path = "PrefabSettings/" + type + "Settings";
                bool addressable = type == PrefabSourceType.LobbyPrefab;
                infos[(int)type] = new PrefabObjectInfo
                {
                    sourceType = type,
                    loadingSetting = addressable ? PrefabComponentLoading.FromAddressableAssets : PrefabComponentLoading.FromResources,
                    prefabComponentsResourcePath = addressable ? null : path,
                    prefabComponentAssets = addressable ? new AssetReference(path) : null
                };
            }
            VRMeetingPrefabLoaderPolicy policy = new VRMeetingPrefabLoaderPolicy(infos);
            foreach (PrefabObjectInfo info in infos)
            {
                yield return policy.LoadPrefabSourceCoroutine(info.sourceType);
                Debug.Log("[Program][PrefabSettings] " + info.sourceType + " (" + info.loadingSetting + "): " + policy.GetPrefabAssets(info.sourceType));
            }
        }

        /// <summary>What show prints of the app's buttons: a disabled one says so, a tablet button its state other than normal, a viewer button its state and hint.</summary>
        private static void DescribeInteractButton(GameObject go, StringBuilder line)
        {
            InteractButton button = go.GetComponent<InteractButton>();
            if (button != null && !button.IsEnable)
            {
                line.Append(" (disabled)");
            }
            VRMeetingButtonController state = go.GetComponent<VRMeetingButtonController>();
            GenieButtonMenuView hint = go.GetComponent<GenieButtonMenuView>();
            if (state != null && (state.BtnState != BtnState.Normal || hint != null))
            {
                line.Append(" (" + state.BtnState + (hint != null ? ", " + hint.HintKey : "") + ")");
            }
        }

        private static void AddPolygonCountSample()
        {
            GameObject sample = new GameObject("PolygonCount");
            GameObject quad = new GameObject("Quad", typeof(MeshFilter));
            quad.transform.SetParent(sample.transform, false);
            quad.GetComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(0f, 1f, 0f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };
            sample.AddComponent<PolygonCount>();
        }

        private static GameObject InstantiateNamed(string resourcePath, Transform parent)
        {
            GameObject prefab = Resources.Load<GameObject>(resourcePath);
            GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);
            instance.name = prefab.name;
            return instance;
        }

        private static void AddLauncherButton(Transform launcher, string name, Action onPressed)
        {
            GameObject button = new GameObject(name, typeof(InteractButton));
            button.transform.SetParent(launcher, false);
            button.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => onPressed());
        }

        private static void OpenKeyboard(KeyboardMenuController keyboard)
        {
            keyboard.GetComponentInParent<InRoomKeyboardMenuController>(true).Open();
            keyboard.SetKeyPressCallback((keyType, key) =>
            {
                if (keyType == KeyboardMenuController.KeyType.ENTER)
                {
                    Debug.Log("[Program][Keyboard] entered: " + keyboard.CurrentInputString);
                }
            });
        }

        private static void OpenHeight(HeightInformationMenuController height)
        {
            height.Open();
            height.ConfirmButtonCallback = (meters, unit) => Debug.Log("[Program][Height] confirmed " + meters.ToString("0.0000") + " m (" + unit + ")");
            height.BackButtonCallback = () => height.Close();
        }

        private static void OpenWaitDialog(AddressBookWaitDialogController waitDialog)
        {
            waitDialog.Open();
            waitDialog.SetTitle(LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Chat_Dialog_Prompt"));
            waitDialog.SetMessage(LanguageManager.Instance.GetTextValue("STRING_AddressBook_WaitDialog_Message"));
            waitDialog.SetConfirmButtonText(LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_OK"));
            waitDialog.SetCancelButtonText(LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"));
            waitDialog.EnableCancelButton(true);
            waitDialog.EnableCountdown(true);
            waitDialog.SetConfirmButtonClickedCallback(() => Debug.Log("[Program][WaitDialog] confirmed"));
            waitDialog.SetCancelButtonClickedCallback(() => Debug.Log("[Program][WaitDialog] cancelled"));
            waitDialog.SetTimeOutCallback(() => Debug.Log("[Program][WaitDialog] timed out"));
            waitDialog.StartCountdown(WaitDialogSeconds);
        }
    }
}
