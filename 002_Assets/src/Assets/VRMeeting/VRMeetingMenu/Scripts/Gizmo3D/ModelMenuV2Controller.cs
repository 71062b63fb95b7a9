/*
 * Drives the in-VR interaction menu for one shared 3D model. Each view button runs a handler that
 * reads the model's current ModelControl or gizmo state and sends the change as an EventBus event
 * tagged with ModelControlOwner, then redraws the buttons a frame later. Assigning a non-null
 * CurrentModel marks the model shared, registers it for interaction and locks its idle timer, so
 * IsOriginalModel and ScaleFactor should be set before it. Start announces the share and
 * subscribes to the close command, while OnEnable and OnDisable pair up the idle-timer lock, the
 * sub-layer and scale listeners and the genie button state. Unsharing goes through
 * ModelViewingDevice and clears isShared, so it runs at most once per share.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using VRMeeting.Core;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Gizmo3D;
using CommonComponent;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Events.VR;
using VRMeeting.Events.Avatars;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using VRMeeting.Thumbnail;
using VRMeeting.Session;

namespace VRMeeting.Menu
{
    public class ModelMenuV2Controller : SubMenuController
    {
        /// <summary>
        /// True from the moment a non-null model is assigned until an unshare path clears it; every
        /// unshare route checks it, so ModelViewingDevice is asked to unshare only while this menu
        /// still holds the share.
        /// </summary>
        bool isShared = false;

        /// <summary>
        /// Owner id sent with every control event; it starts empty and none of this class's own
        /// methods assign it, so the caller sets it through ModelControlOwner.
        /// </summary>
        private string modelControlOwner = "";
        public string ModelControlOwner
        {
            get
            {
                return modelControlOwner;
            }
            set
            {
                modelControlOwner = value;
            }
        }

        private GameObject currentModel = null;
        public GameObject CurrentModel
        {
            get
            {
                return currentModel;
            }
            set
            {
                // A null assignment only clears the reference: isShared, the interaction
                // registration and the idle-timer lock are left as they were.
                currentModel = value;

                if (currentModel != null)
                {
                    // The registration event reads isOriginalModel and scaleFactor at this moment,
                    // so values set after the model are not part of it.
                    this.isShared = true;

                    //Register model interaction
                    EventBus.TriggerEvent(new RegisterGeneralModelInteractionEvent(this.currentModel, this.isOriginalModel, this.scaleFactor));
                    this.modelMenuView.SetModelName(currentModel);
                    // The size label gets only the x component of the local scale, e.g. a model
                    // scaled (0.5, 0.5, 0.5) passes 0.5.
                    this.modelMenuView.SetSizeText(currentModel.GetComponent<ModelControl>().gameObject.transform.localScale.x);
                    this.RefreshButtonStatus();
                    // Keeps the interaction idle timer locked while this menu controls the model;
                    // OnDisable releases the lock and OnEnable takes it again.
                    EventBus.TriggerEvent(new LockInteractionIdleTimerEvent(currentModel, true));
                }
            }
        }

        private ModelMenuV2View modelMenuView;

        /// <summary>
        /// Sent with ShareFileEvent in Start and with UnShareFileEvent in StopShareByOther, so it
        /// has to be set before the first frame.
        /// </summary>
        private FileType currentFileType = FileType.Unknown;
        public FileType CurrentFileType
        {
            get
            {
                return currentFileType;
            }
            set
            {
                currentFileType = value;
            }
        }

        private bool isOriginalModel = false;
        public bool IsOriginalModel
        {
            get
            {
                return isOriginalModel;
            }
            set
            {
                isOriginalModel = value;
            }
        }

        private float scaleFactor = 1f;
        public float ScaleFactor
        {
            get
            {
                return scaleFactor;
            }
            set
            {
                scaleFactor = value;
            }
        }



        /// <summary>
        /// Set while the mid or left sub-layer popup is open; if either one is set, the mid-layer
        /// buttons are disabled.
        /// </summary>
        bool midLayerPopup = false;
        bool leftLayerPopup = false;

        protected override void SetMenuView(MenuView view)
        {
            // The as-cast gives null for any other view type, and every view call in this class
            // expects a ModelMenuV2View.
            modelMenuView = view as ModelMenuV2View;
        }

        public override void Init()
        {
            base.Init();
            // Falls back to the device's current model through the property, so the setter's share
            // registration runs; a model assigned earlier is kept.
            if (null == currentModel)
            {
                CurrentModel = ModelViewingDevice.instance.CurrentModel;
            }
            EventBus.TriggerEvent(new Gizmo3DOpenInteractionMenuEvent());
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Guard used by every button handler: with no model it logs an error and returns false,
        /// and the handler stops before sending even the ClickEvent.
        /// </summary>
        private bool CheckeCurrentModelExisting()
        {
            if (null == currentModel)
            {
                Debug.LogError("currentModel is null");
                return false;
            }
            return true;
        }
        #region UI interface
        public void OnUnlockBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            RefreshButtonStatus();
        }

        public void OnHideBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;

            EventBus.TriggerEvent(new ClickEvent());

            // Each toggle reads the model's current flag and sends its negation with the owner id;
            // this class never writes the flag itself, and the button state is redrawn from
            // whatever the model holds afterwards.
            bool isHideGizmo = !currentModel.GetComponent<ModelControl>().isHideGizmo;

            EventBus.TriggerEvent(new SetGizmoHiddenEvent(ModelControlOwner, currentModel, isHideGizmo));


            RefreshButtonStatus();
        }

        public void OnSpaceBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;

            EventBus.TriggerEvent(new ClickEvent());

            // Same read-and-negate pattern, using the gizmo manager's world-space flag.
            bool useWorldSpace = !currentModel.GetComponent<ModelControl>().gizmoManager.isUseWorldSpace;

            EventBus.TriggerEvent(new SetWorldSpaceModeEvent(this.ModelControlOwner, currentModel, useWorldSpace));

            RefreshButtonStatus();
        }

        public void OnSnapBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;

            EventBus.TriggerEvent(new ClickEvent());

            // Same pattern for the gizmo manager's snap flag.
            bool isSpanToGrid = !currentModel.GetComponent<ModelControl>().gizmoManager.isSpanToGrid;

            EventBus.TriggerEvent(new SetSnapEnabledEvent(this.ModelControlOwner, currentModel, isSpanToGrid));

            RefreshButtonStatus();
        }

        private void OnResetBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            EventBus.TriggerEvent(new ResetModelEvent(this.ModelControlOwner, currentModel, true, true, true));

            RefreshButtonStatus();
        }

        private void OnScale2xBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            // Each scale button sends a fixed factor: 2, 1, 1/2 or 1/16; while the menu is enabled
            // the size text then follows ModelScaleChangedEvent.
            EventBus.TriggerEvent(new ScaleModelEvent(this.ModelControlOwner, currentModel, 2f));

            RefreshButtonStatus();
        }

        private void OnScale1xBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            EventBus.TriggerEvent(new ScaleModelEvent(this.ModelControlOwner, currentModel, 1f));

            RefreshButtonStatus();
        }

        private void OnScale1_2xBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            // 1f / 2 is float division and gives 0.5, and 1f / 16 gives 0.0625; with integer
            // operands both would be 0.
            EventBus.TriggerEvent(new ScaleModelEvent(this.ModelControlOwner, currentModel, 1f / 2));

            RefreshButtonStatus();
        }

        private void OnScale1_16xBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            EventBus.TriggerEvent(
                new ScaleModelEvent(this.ModelControlOwner, currentModel, 1f / 16));

            RefreshButtonStatus();
        }

        private void OnAutoRotBtnClick()
        {
            if (!CheckeCurrentModelExisting())
                return;
            EventBus.TriggerEvent(new ClickEvent());

            // Auto-rotation follows the same read-and-negate pattern, using
            // ModelControl.IsAutoRotating.
            EventBus.TriggerEvent(
                new SetModelAutoRotateEvent(this.ModelControlOwner, currentModel, !currentModel.GetComponent<ModelControl>().IsAutoRotating));

            RefreshButtonStatus();
        }

        /// <summary>
        /// Clears the share locally: it sends UnShareFileEvent and resets isShared without calling
        /// ModelViewingDevice.UnShareModel, so a later OnDestroy or close command does nothing.
        /// </summary>
        public void StopShareByOther()
        {
            if (this.isShared)
            {
                EventBus.TriggerEvent(new UnShareFileEvent(currentFileType));
                this.SetIsShare(false);
            }
        }
        #endregion

        #region System
        protected override void OnDestroy()
        {
            // Unshares with a non-immediate request if still shared. The close-command listener is
            // removed here and not in OnDisable because Start added it, so it stays active while
            // the menu is hidden.
            this.UnShareModel(false);
            CommonComponent.EventBus.StopListeningEvent<CloseModelCommandEvent>(this.OnCloseModelCommand);
            base.OnDestroy();
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Event subscription
            CommonComponent.EventBus.StartListeningEvent<CloseModelCommandEvent>(this.OnCloseModelCommand);


            // UI 
            modelMenuView.CreateScale2xBtn(this.OnScale2xBtnClick);
            modelMenuView.CreateScale1xBtn(this.OnScale1xBtnClick);
            modelMenuView.CreateScale1_2xBtn(this.OnScale1_2xBtnClick);
            modelMenuView.CreateScale1_16xBtn(this.OnScale1_16xBtnClick);
            modelMenuView.CreateAutoRotBtn(this.OnAutoRotBtnClick);
            // The unshare button runs OnBackBtnClicked, which also reopens the file browser.
            modelMenuView.CreateUnshareBtn(this.OnBackBtnClicked);
            modelMenuView.CreateHideBtn(this.OnHideBtnClick);
            modelMenuView.CreateSpaceBtn(this.OnSpaceBtnClick);
            modelMenuView.CreateSnapBtn(this.OnSnapBtnClick);
            modelMenuView.CreateResetBtn(this.OnResetBtnClick);

            // Announces the share once for this component's lifetime, using whatever
            // CurrentFileType holds at this point.
            EventBus.TriggerEvent(new ShareFileEvent(currentFileType));

            RefreshButtonStatus();
        }


        private void OnCloseModelCommand(CloseModelCommandEvent theEvent)
        {
            if (this.isShared)
            {
                // Forwards the command's immediatelyRequest flag; the command is ignored when the
                // model is already unshared.
                this.UnShareModel(theEvent.immediatelyRequest);
            }
        }

        private void OnMidSubLayerOpen(MidSubLayerOpenEvent theEvent)
        {
            midLayerPopup = true;
            this.RefreshMidLayerButtondEnabledStatus();
        }

        private void OnMidSubLayerClose(MidSubLayerCloseEvent theEvent)
        {
            midLayerPopup = false;
            this.RefreshMidLayerButtondEnabledStatus();
        }

        void LeftSubLayerOpen(LeftSubLayerOpenEvent theEvent)
        {
            leftLayerPopup = true;
            this.RefreshMidLayerButtondEnabledStatus();
        }

        void LeftSubLayerClose(LeftSubLayerCloseEvent theEvent)
        {
            leftLayerPopup = false;
            this.RefreshMidLayerButtondEnabledStatus();
        }

        private void OnModelScaleChanged(ModelScaleChangedEvent theEvent)
        {
            // Shows the scale carried by the event, replacing the x-scale text set when the model
            // was assigned.
            modelMenuView.SetSizeText(theEvent.scale);
        }

        private void OnEnable()
        {
            if (currentModel != null)
            {
                // Takes back the idle-timer lock released by OnDisable; on the first enable the
                // model can still be null, and the setter takes the lock later.
                EventBus.TriggerEvent(new LockInteractionIdleTimerEvent(currentModel, true));
            }

            // These listeners exist only while the menu is enabled, so popup and scale changes
            // made while it is hidden are not seen and the flags keep their last values.
            EventBus.StartListeningEvent<MidSubLayerOpenEvent>(this.OnMidSubLayerOpen);
            EventBus.StartListeningEvent<MidSubLayerCloseEvent>(this.OnMidSubLayerClose);

            EventBus.StartListeningEvent<LeftSubLayerOpenEvent>(this.LeftSubLayerOpen);
            EventBus.StartListeningEvent<LeftSubLayerCloseEvent>(this.LeftSubLayerClose);
            EventBus.StartListeningEvent<ModelScaleChangedEvent>(this.OnModelScaleChanged);
            RefreshButtonStatus();
        }


        private void OnDisable()
        {
            if (currentModel != null)
            {
                EventBus.TriggerEvent(new LockInteractionIdleTimerEvent(currentModel, false));
            }

            EventBus.StopListeningEvent<MidSubLayerOpenEvent>(this.OnMidSubLayerOpen);
            EventBus.StopListeningEvent<MidSubLayerCloseEvent>(this.OnMidSubLayerClose);
            EventBus.StopListeningEvent<LeftSubLayerOpenEvent>(this.LeftSubLayerOpen);
            EventBus.StopListeningEvent<LeftSubLayerCloseEvent>(this.LeftSubLayerClose);
            EventBus.StopListeningEvent<ModelScaleChangedEvent>(this.OnModelScaleChanged);
            // Returns the genie button from Clicked to Normal, undoing what _RefreshButtonStatus
            // sets while the menu is shown; MainMenuController.instance must exist at this point.
            var menuGenieBtn = MainMenuController.instance.GetGenieBtn<ModelMenuGenieButtonController>();
            if(BtnState.Clicked == menuGenieBtn.BtnState) {
                menuGenieBtn.SetBtnState(BtnState.Normal);
            }
        }

        #endregion


        void OnBackBtnClicked()
        {
            if (this.isShared)
            {
                this.UnShareModel();
            }
            // Opens the file browser whether or not a share was active.
            EventBus.TriggerEvent(new FileBrowserOpenCommandEvent());
        }

        void UnShareModelImmediately()
        {
            this.UnShareModel(true);
        }

        /// <summary>
        /// The default is a non-immediate request. Clearing isShared right after makes repeat calls
        /// do nothing until a model is assigned again.
        /// </summary>
        void UnShareModel(bool immediatelyRequest = false)
        {
            if (this.isShared)
            {
                ModelViewingDevice.instance.UnShareModel(this.currentModel, immediatelyRequest);
                this.SetIsShare(false);
            }
        }

        void SetIsShare(bool isShared)
        {
            this.isShared = isShared;
        }

        void RefreshButtonStatus()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the refresh is skipped
            // while hidden; OnEnable calls this again.
            if (this.gameObject.activeInHierarchy)
                StartCoroutine(_RefreshButtonStatus());
        }

        private System.Collections.IEnumerator _RefreshButtonStatus()
        {
            // Wait for a frame so the Raycast will still hit the gizmo object
            yield return null;

            modelMenuView.RefreshButtonStatus();

            // Sets the genie button to Clicked only from Normal and leaves any other state
            // untouched.
            var menuGenieBtn = MainMenuController.instance.GetGenieBtn<ModelMenuGenieButtonController>();
            if ( BtnState.Normal == menuGenieBtn.BtnState) {
                menuGenieBtn.SetBtnState(BtnState.Clicked);
            }
        }

        void RefreshMidLayerButtondEnabledStatus()
        {
            // Both popups feed this one check, so the mid-layer buttons come back only after the
            // mid and left popups are both closed.
            if (midLayerPopup || leftLayerPopup)
            {
                modelMenuView.DisableMidSubLayerButtons();
            }
            else
            {
                modelMenuView.EnableMidSubLayerButtons();
            }
        }

    }
}
