// The start's share of the 3D models (once signed in): the model debug tools, the model debug menu on the tablet's
// device (its Open file opens a file of the room, a model among them, through the tablet's content browser), and what
// the model interaction UI hears from objects that are not in the repo.
using System.IO;
using System.Text;
using CommonComponent;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace Host
{
    public static partial class Program
    {
        /// <summary>The file host's folder of the seeded models (the folder the debug tools name).</summary>
        public const string ModelFolder = "7e1selx042k4l08xsqfq1waw505k8mznbywdcj7xs22zvltu7n";

        private static void JoinModels(Transform canvas, Transform launcher)
        {
            string localFolder = (Path.Combine(RepositoryRoot(), "stubs", "Backend", "FileHost", "Files", ModelFolder) + "/").Replace("\\", "\\\\");
            AddLauncherButton(launcher, "TestDownloadModel", () => InstantiateNamed("Debug/TestDownloadModel", null));
            AddLauncherButton(launcher, "TestLoadModel", () => InstantiateNamed("Debug/TestLoadModel", null));
            AddLauncherButton(launcher, "TestLoadAssetBoundle", () => OpenDebugTool("Debug/TestLoadAssetBoundle", "{\"bundlePath\":\"" + localFolder + "Chair_windows.ab\"}"));
            AddLauncherButton(launcher, "TestLoadLocalModel", () => OpenDebugTool("Debug/TestLoadLocalModel", "{\"path\":\"" + localFolder + "\"}"));
            // a debug scene's tablet device carries the model debug menu (its Start takes the MainMenuDevice beside it): its
            // buttons are MainMenuDevice/GUI/<text>
            AddLauncherButton(launcher, "ModelDebugMenu", () => Object.FindObjectOfType<MainMenuDevice>().gameObject.AddComponent<ModelDebugMenu>());
            // a hand's grip on the current model toggles its context menu (the model's grab handler is not in the repo)
            AddLauncherButton(launcher, "ModelContextMenu", () => EventBus.TriggerEvent(new ToggleModelContextMenuEvent(ModelViewingDevice.instance.CurrentModel)));
            // a note panel's note-mode button, pressed and released, and an annotation under the right hand, entered and
            // left (the note panels and the annotations are not in the repo): the note device's helper hears them
            bool noteMode = false;
            bool hover = false;
            AddLauncherButton(launcher, "NoteMode", () => EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, new InputInfo(),
                (noteMode = !noteMode) ? BtnState.Clicked : BtnState.Unclicked, GenieButtonReactType.MiddlePanel, null, null, "BtnPersonalNote")));
            AddLauncherButton(launcher, "AnnotationHover", () => EventBus.TriggerEvent(new AnnotationHoverEvent(Hand.RIGHT, hover = !hover, false)));
            // nothing in the repo opens the placed-objects panel (its Back returns to the roles-and-permissions panel)
            AddLauncherButton(launcher, "PlacedObjects", () => InstantiateNamed("Panels/PlacedObjectsPanel", canvas));
            Player.Describing -= DescribeModelControls;
            Player.Describing += DescribeModelControls;
        }

        /// <summary>What show prints of a placed model (where it is, its scale over the placed one and its gizmo settings), a switch, a picture, a controller's model mode and the touchpad.</summary>
        private static void DescribeModelControls(GameObject go, StringBuilder line)
        {
            ModelControl model = go.GetComponent<ModelControl>();
            if (model != null)
            {
                line.Append(" (at " + model.transform.position + ", x" + model.ScaleRatio.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
                    + (model.isHideGizmo ? ", gizmo hidden" : "") + (model.gizmoManager.isUseWorldSpace ? ", world space" : "")
                    + (model.gizmoManager.isSpanToGrid ? ", snap" : "") + (model.IsAutoRotating ? ", auto-rotating" : "") + ")");
            }
            ControllerModel controllerModel = go.GetComponent<ControllerModel>();
            if (controllerModel != null && controllerModel.CurrentMode != ControllerModel.Mode.Default)
            {
                line.Append(" (" + controllerModel.CurrentMode + ")");
            }
            SwitchButtonCtrl switchButton = go.GetComponent<SwitchButtonCtrl>();
            if (switchButton != null)
            {
                line.Append(switchButton.IsOn ? " [switch on]" : " [switch off]");
            }
            UnityEngine.UI.RawImage image = go.GetComponent<UnityEngine.UI.RawImage>();
            if (image != null && image.texture != null)
            {
                line.Append(" [picture " + image.texture.width + "x" + image.texture.height + "]");
            }
            VRMeetingControllerHotKeyManager hotKeys = go.GetComponent<VRMeetingControllerHotKeyManager>();
            if (hotKeys != null && !hotKeys.IsTouchPadEnabled)
            {
                line.Append(" (touchpad off)");
            }
        }

        /// <summary>A debug tool whose paths (serialized fields) point at the checkout's seeded model files.</summary>
        private static void OpenDebugTool(string resourcePath, string paths)
        {
            // set before the tool's Start, which runs in the next frame
            JsonUtility.FromJsonOverwrite(paths, InstantiateNamed(resourcePath, null).GetComponent<MonoBehaviour>());
        }
    }
}
