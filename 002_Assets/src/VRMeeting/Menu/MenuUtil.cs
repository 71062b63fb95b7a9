using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Multiplayer;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Helpers the menus share (placing menus, creating buttons); each comes with the files that call it.
    /// </summary>
    public static class MenuUtil
    {
        public static ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            return hand == Hand.Left ? info.LeftControl : info.RightControl;
        }

        /// <summary>Where a menu stands at the given distance in front of the headset, relative to the headset (level, not tilted).</summary>
        public static Vector3 GetPlayerFrontRelativePosition(float distance)
        {
            Vector3 forward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            forward.y = 0f;
            return forward.normalized * distance;
        }

        public static void MoveInFrontOfPlayer(Transform menu, float distance)
        {
            menu.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + GetPlayerFrontRelativePosition(distance);
            FaceHmd(menu, Vector3.up);
        }

        /// <summary>Turns the menu's front to the headset.</summary>
        public static void FaceHmd(Transform menu, Vector3 up)
        {
            Vector3 awayFromHmd = menu.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            if (awayFromHmd.sqrMagnitude > 0f)
            {
                menu.rotation = Quaternion.LookRotation(awayFromHmd, up);
            }
        }

        /// <summary>Asks the web service to make me the room's presenter; it refuses while another one presents.</summary>
        public static void SaveMeAsPresenter(CallbackDefs.VoidDelegate onSucceed, CallbackDefs.StringDelegate onFail)
        {
            new VrMeetingWebServiceHelper().SetPresenterRequest(VRMeetingMultiplayerManager.MyPresenterInput(), onSucceed, onFail);
        }

        /// <summary>Instantiates a button template under root, with its mesh, press callback, bounce and hint.</summary>
        public static void CreateBtn(GameObject btnTemplate, UnityAction pressCb, Transform root, Mesh btnMesh, BtnBounceType bounceType, string hintKey,
            out VRMeetingButtonController btnController, out VRMeetingButton btn)
        {
            GameObject btnObject = Object.Instantiate(btnTemplate, root, false);
            btn = btnObject.GetComponentInChildren<VRMeetingButton>();
            btn.OnPressedEvent.AddListener(pressCb);
            btn.SetMesh(btnMesh);
            btnController = btnObject.GetComponent<VRMeetingButtonController>();
            btnController.BtnBounceType = bounceType;
            btnObject.GetComponent<GenieButtonMenuView>().HintKey = hintKey;
        }
    }
}
