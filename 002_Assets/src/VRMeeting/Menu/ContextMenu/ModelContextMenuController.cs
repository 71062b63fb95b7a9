/*
 * Drives a model's context menu. After the view is set, initialize binds each button to the model.
 * Each press raises a click event, runs its action and then refreshes the button states from the
 * model's control. Most actions go through the event bus, tagged with the model's owner. Moves and
 * turns change the transform directly, and scaling always goes through ScaleModelEvent. While
 * enabled, the controller follows its own model's scale changes to keep the ratio text current.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ContextMenu;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.UI;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu.ContextMenu
{
    /// <summary>
    /// A model's context menu: its buttons close the menu, take the model off, hide the gizmo, reset, auto-rotate,
    /// snap, switch the gizmo's space and scale the model; the transform sub-menu moves, turns and scales it while its
    /// buttons are held (in the world's axes or the model's own, as the gizmo's space says). It shows the model's scale.
    /// </summary>
    public class ModelContextMenuController : MenuController
    {
        private ModelContextMenuView view;
        private ModelControl modelControl;

        public GameObject Model { get; private set; }

        /// <summary>
        /// Read on each use, so a press sends the owner as it is at press time rather than at
        /// initialize.
        /// </summary>
        private string Owner
        {
            get { return modelControl.metadata.modelControlOwner; }
        }

        protected override void SetMenuView(MenuView menuView)
        {
            view = menuView as ModelContextMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// view must already be set by SetMenuView, because every Bind reads it. Calling this twice
        /// adds each listener again, so a single press would then run its action twice.
        /// </summary>
        public void initialize(GameObject model)
        {
            Model = model;
            modelControl = model.GetComponent<ModelControl>();
            Bind(view.CloseContextMenuBtn, () => EventBus.TriggerEvent(new ToggleModelContextMenuEvent(Model)));
            Bind(view.UnloadBtn, () =>
            {
                ModelViewingDevice.instance.UnShareModel(Model, true);
                EventBus.TriggerEvent(new ToggleModelContextMenuEvent(Model));
            });
            // Each toggle sends the negation of the flag as read at press time, so every press
            // flips the current state.
            Bind(view.HideGizmoBtn, () => EventBus.TriggerEvent(new SetGizmoHiddenEvent(Owner, Model, !modelControl.isHideGizmo)));
            Bind(view.ResetBtn, () => EventBus.TriggerEvent(new ResetModelEvent(Owner, Model, true, true, true)));
            Bind(view.AutoRotateBtn, () => EventBus.TriggerEvent(new SetModelAutoRotateEvent(Owner, Model, !modelControl.IsAutoRotating)));
            Bind(view.SnapGridBtn, () => EventBus.TriggerEvent(new SetSnapEnabledEvent(Owner, Model, !modelControl.gizmoManager.isSpanToGrid)));
            Bind(view.WorldSpaceBtn, () => EventBus.TriggerEvent(new SetWorldSpaceModeEvent(Owner, Model, !modelControl.gizmoManager.isUseWorldSpace)));
            // Scale buttons ask for an absolute ratio, for example 1/16 = 0.0625, not a step from
            // the current ratio.
            Bind(view.Scale_1_16_Btn, () => EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, 1f / 16)));
            Bind(view.Scale_1_8_Btn, () => EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, 1f / 8)));
            Bind(view.Scale_1_2_Btn, () => EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, 1f / 2)));
            Bind(view.Scale_1_Btn, () => EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, 1f)));
            Bind(view.Scale_2_Btn, () => EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, 2f)));
            view.SetTransformMenuActive(false);
            // Shows the ratio at open time; OnModelScaleChanged keeps it current afterwards.
            view.SetRatioText(modelControl.ScaleRatio);
            view.RefreshButtonStatus(modelControl);
        }

        public void SetTransformMenuActive(bool isActive)
        {
            view.SetTransformMenuActive(isActive);
        }

        /// <summary>
        /// Raises the idle-timer lock for this model, and StopModelInteraction raises its release,
        /// so each start needs a matching stop.
        /// </summary>
        public void StartModelInteraction()
        {
            EventBus.TriggerEvent(new LockInteractionIdleTimerEvent(Model, true));
        }

        public void StopModelInteraction()
        {
            EventBus.TriggerEvent(new LockInteractionIdleTimerEvent(Model, false));
        }

        public void AddToModelPosRot(Vector3 positionDelta, Vector3 rotationDelta)
        {
            Transform model = Model.transform;
            // In world space the move uses world axes and the turn is multiplied on the left,
            // about world axes. Otherwise the move is rotated into the model's axes and the turn
            // is multiplied on the right. Example: with the model turned 90° about Y, a local
            // delta of (0,0,1) moves it along world +X.
            if (modelControl.gizmoManager.isUseWorldSpace)
            {
                model.position += positionDelta;
                model.rotation = Quaternion.Euler(rotationDelta) * model.rotation;
            }
            else
            {
                model.position += model.rotation * positionDelta;
                model.rotation = model.rotation * Quaternion.Euler(rotationDelta);
            }
        }

        public void AddToModelScale(float scaleDelta)
        {
            // The asked-for ratio is clamped at 0.01. For example, a ratio of 0.05 with a delta of
            // -0.1 asks for 0.01, not -0.05.
            EventBus.TriggerEvent(new ScaleModelEvent(Owner, Model, Mathf.Max(0.01f, modelControl.ScaleRatio + scaleDelta)));
        }

        /// <summary>
        /// Listens only while enabled, so scale changes that happen while the menu is disabled
        /// leave the text as it was until the next change.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<ModelScaleChangedEvent>(OnModelScaleChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ModelScaleChangedEvent>(OnModelScaleChanged);
        }

        private void OnModelScaleChanged(ModelScaleChangedEvent theEvent)
        {
            // Scale events for other models are ignored.
            if (theEvent.model == Model)
            {
                view.SetRatioText(theEvent.scale);
            }
        }

        private void Bind(GameObject button, Action action)
        {
            // Runs on press-up. The refresh comes after the action, so the button states show any
            // flag the action's event changed before returning.
            button.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() =>
            {
                EventBus.TriggerEvent(new ClickEvent());
                action();
                view.RefreshButtonStatus(modelControl);
            });
        }
    }
}
