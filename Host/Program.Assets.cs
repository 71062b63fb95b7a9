// The start's share of 002_Assets: the managers, the headset rig, the debug objects, the login screen and a Canvas with the first screens.
using System;
using System.IO;
using System.Text;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.NORVATEC.UI.Panel.TALRATIX;

namespace Host
{
    public static partial class Program
    {
        private const int WaitDialogSeconds = 30;

        static partial void JoinAssets()
        {
            VrMeetingWebServiceHelper.WebServiceUrl = BackendUrl + "/webservice";
            WriteServerLocationConfig();
            Player.Describing -= DescribeInteractButton;
            Player.Describing += DescribeInteractButton;
            InstantiateNamed("Managers/AssetsManagers", null);
            InstantiateNamed("Managers/VRSystem", null);
            InstantiateNamed("Debug/TestChangeLanguage", null);
            // The room the app enters once the user signs in, as the room scene would hold it.
            InstantiateNamed("Menus/LoginMenu", null).GetComponent<LoginMenuController>().CloseCompleteCallback = () =>
            {
                InstantiateNamed("Devices/MainMenuDevice", null);
                InstantiateNamed("Devices/MinimapDevice", null);
            };
            AddPolygonCountSample();

            GameObject canvasObj = GameObject.Find("Canvas") ?? new GameObject("Canvas", typeof(Canvas));
            Transform canvas = canvasObj.transform;
            KeyboardMenuController keyboard = InstantiateNamed("Menus/InRoomKeyboardMenu", canvas).GetComponentInChildren<KeyboardMenuController>(true);
            HeightInformationMenuController height = InstantiateNamed("Menus/HeightInformationMenu", canvas).GetComponent<HeightInformationMenuController>();
            AddressBookWaitDialogController waitDialog = InstantiateNamed("Menus/AddressBookWaitDialog", canvas).GetComponent<AddressBookWaitDialogController>();
            InstantiateNamed("UI/RoleLabel", canvas);
            InstantiateNamed("UI/NameCard", canvas);
            AltatroCalendarInputJoinSessionController joinSession = InstantiateNamed("Menus/AltatroCalendarInputJoinSession", canvas).GetComponent<AltatroCalendarInputJoinSessionController>();
            ViewerInRoomControlBarController controlBar = InstantiateNamed("UI/ViewerInRoomControlBar", canvas).GetComponent<ViewerInRoomControlBarController>();

            Transform launcher = new GameObject("Launcher").transform;
            launcher.SetParent(canvas, false);
            AddLauncherButton(launcher, "Keyboard", () => OpenKeyboard(keyboard));
            AddLauncherButton(launcher, "Height", () => OpenHeight(height));
            AddLauncherButton(launcher, "WaitDialog", () => OpenWaitDialog(waitDialog));
            AddLauncherButton(launcher, "AvatarDebug", () => InstantiateNamed("Menus/HandMadeAvatarDebugMenu", canvas));
            AddLauncherButton(launcher, "JoinSession", () => joinSession.OpenPanel());
            AddLauncherButton(launcher, "ViewerControlBar", controlBar.Open);
            AddLauncherButton(launcher, "CustomScene", LoadCustomScene);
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

        /// <summary>What show prints of the app's buttons: a disabled one says so, a tablet button its state other than normal.</summary>
        private static void DescribeInteractButton(GameObject go, StringBuilder line)
        {
            InteractButton button = go.GetComponent<InteractButton>();
            if (button != null && !button.IsEnable)
            {
                line.Append(" (disabled)");
            }
            ContentButtonController contentButton = go.GetComponent<ContentButtonController>();
            if (contentButton != null && contentButton.BtnState != BtnState.Normal)
            {
                line.Append(" (" + contentButton.BtnState + ")");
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
