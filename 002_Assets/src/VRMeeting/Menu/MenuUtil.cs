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
