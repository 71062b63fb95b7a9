/*
 * Draws an on-screen debug panel that drives the menu, the file browser and model scaling without
 * VR input. Each control sits 45 pixels below the one before it. Some actions act on the first
 * matching object found in the scene, and the scale and close buttons raise EventBus events
 * instead.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu;

public class ModelDebugMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Start from the same GameObject, so OnGUI needs a MainMenuDevice on this object.
    /// </summary>
    MainMenuDevice mainMenuDevice;

    public int fileIndex = 0;


    // Start is called before the first frame update
    void Start()
    {
        mainMenuDevice = GetComponent<MainMenuDevice>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        // Running vertical offset. Buttons are 40 tall, so each 45-pixel step leaves a 5-pixel
        // gap; for example, the third control is drawn at y=100.
        int height = 10;

        if (GUI.Button(new Rect(10, height, 150, 40), "Open Menu"))
        {
            mainMenuDevice.OpenCloseGenieMenu();
            VRMeetingControllerHotKeyManager.instance.DisableTouchPad();
        }
        height+=45;

        if (GUI.Button(new Rect(10, height, 150, 40), "Open File Browser"))
        {
            FileBrowserGenieButtonController[] btns = GameObject.FindObjectsOfType<FileBrowserGenieButtonController>();
            // Only the first controller found is pressed, as a right-hand press with default input
            // data.
            if (btns.Length > 0)
                btns[0].OnButtonPressed(Hand.RIGHT, new InputInfo());
        }
        height += 45;

        int parsedIndex;
        // The field shows fileIndex each frame. Typing text that is not a number fails the parse,
        // so the field returns to the last valid value on the next frame.
        if (int.TryParse(GUI.TextField(new Rect(10, height, 100, 20), fileIndex.ToString(), 25), out parsedIndex))
            fileIndex = parsedIndex;
        height += 45;

        if (GUI.Button(new Rect(10, height, 150, 40), "Open file"))
        {
            FileBrowserController[] fileBrowser = GameObject.FindObjectsOfType<FileBrowserController>();
            if (fileBrowser.Length > 0)
                fileBrowser[0].OpenFile(fileIndex);
        }
        height += 45;

        if (GUI.Button(new Rect(10, height, 150, 40), "Scale 1x"))
        {
            // Both scale buttons act on the first entry of ModelControl.modelControls. The float
            // argument is the scale factor, 1 here and 2 below.
            EventBus.TriggerEvent(new ScaleModelEvent("", ModelControl.modelControls[0].gameObject, 1f));
        }

        height += 45;
        if (GUI.Button(new Rect(10, height, 150, 40), "Scale 2x"))
        {
            EventBus.TriggerEvent(new ScaleModelEvent("", ModelControl.modelControls[0].gameObject, 2f));
        }

        height += 45;
        if (GUI.Button(new Rect(10, height, 150, 40), "Close Model"))
        {
            EventBus.TriggerEvent(new CloseModelCommandEvent(true));
        }
    }
}
