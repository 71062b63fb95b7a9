/*
 * Owns the single in-meeting main menu: it instantiates the menu prefab under this object on first
 * use, then shows, hides and positions it. Two input paths both call OpenCloseGenieMenu: a
 * controller app-menu command and a right-hand victory gesture. Event-bus events also hide the
 * menu while other UI such as the keyboard, dialogs, screen capture or guides is up, and bring it
 * back when that UI goes away. Host-control lock events are cached in per-button flags, so
 * SetGenieMenuBtnStatus can reapply them each time the menu is created or opened. The menu
 * reference and the open flag are static, so all instances of this component share them.
 */
using System.Collections;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting.Commands;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.HandTracking;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.InteractableEvent;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.UI;
using VRMeeting.HandTracking;
using VRMeeting.Table;

namespace VRMeeting.Menu
{
    public class MainMenuDevice : MonoBehaviour
    {
        /// <summary>
        /// Records the placement SetTabletPos chose on the last open. The seat teleport handlers
        /// compare against it to decide whether the visible menu still fits.
        /// </summary>
        public enum MainMenuOpenType
        {
            Default,
            TableSeat,
            Size
        }

        /// <summary>
        /// Default placement: the distance in front of the player, and an extra offset added to the
        /// resulting point. Table placement overrides both, using a distance of 0.8 and a
        /// height-only offset.
        /// </summary>
        [SerializeField] private float mainMenuDistance = 1f;
        [SerializeField] private Vector3 mainMenuPosOffset = Vector3.zero;

        /// <summary>
        /// Local scale used while the menu is placed for a table seat; with the default of 0.5 on
        /// each axis the menu is half size. Default placement resets the scale to Vector3.one.
        /// </summary>
        [SerializeField]
        private Vector3 mainMenuLocalScaleOnTable = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Current local scale of the shared menu, or Vector3.one when no menu exists. After a
        /// table-seat open this reads mainMenuLocalScaleOnTable.
        /// </summary>
        public static Vector3 MainMenuLocalScale
        {
            get
            {
                if(null != mainMenu)
                {
                    return mainMenu.transform.localScale;
                }
                return Vector3.one;
            }
        }

        /// <summary>
        /// Set true by OpenGenieMenu and false by CloseGenieMenu. It is static, so it describes the
        /// shared menu rather than one component.
        /// </summary>
        private static bool isMenuOpened;

        public static bool IsMenuOpened => isMenuOpened;

        private MainMenuOpenType mainMenuOpenType = MainMenuOpenType.Default;

        [SerializeField] private InRoomKeyBoardSpawner inRoomKeyBoardSpawner;
        /// <summary>
        /// Shared across instances. Unity's overloaded == makes a destroyed menu compare equal to
        /// null, which is how the null checks below detect that OnDisable destroyed it and a new
        /// menu must be created.
        /// </summary>
        private static MainMenuController mainMenu;
        /// <summary>
        /// Found inside the menu prefab by CreateGenieMenu. SetTabletPos does nothing while it is
        /// null, and CloseGenieMenu notifies it before hiding.
        /// </summary>
        private GenieMoveHandler genieMoveHandler;
        private OpenCloseGenieCommand genieMenuCommand;
        /// <summary>
        /// Kept so OnDisable can unregister the same checker instance that OnEnable registered.
        /// </summary>
        private GestureChecker openCloseGenieMenuGestureChecker;

        private bool hasEverOpenTablet;

        /// <summary>
        /// Host-control lock flags. They are stored even when no menu exists, so
        /// SetGenieMenuBtnStatus can disable the matching buttons once the menu is created or
        /// reopened. Each handler also compares the old value so that a repeated unlock does
        /// nothing.
        /// </summary>
        private bool isLaserBtnLock;
        private bool isTeamNoteBtnLock;
        private bool isMuteBtnLock;
        private bool isDrawingBtnLock;
        private bool isSnapshotBtnLock;
        private bool isEmojiBtnLock;
        /// <summary>
        /// Set by the host-control status event. When true, SetGenieMenuBtnStatus restores the
        /// host-control button to Normal, overriding the Disabled state CreateGenieMenu gives to
        /// non-hosts.
        /// </summary>
        private bool isAssignedHost;

        /// <summary>
        /// Builds the toggle command here, before OnEnable registers it with the hot-key manager;
        /// either controller hand triggers OpenCloseGenieMenu.
        /// </summary>
        void Awake()
        {
            genieMenuCommand = new OpenCloseGenieCommand();
            genieMenuCommand.CurrentTriggerHand = Command.TriggerHand.Either;
            genieMenuCommand.OpenCloseGenieCallback += OpenCloseGenieMenu;
        }

        /// <summary>
        /// Registers both input paths and every event listener. OnDisable removes each one again,
        /// so the two lists must stay in step.
        /// </summary>
        void OnEnable()
        {
            VRMeetingControllerHotKeyManager.instance.RegisterAppMenuButtonCommand(genieMenuCommand,
                Command.TriggerHand.Either);

            RegisterOpenCloseGenieMenuGesture();

            EventBus.StartListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureSpawn);
            EventBus.StartListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureDestroy);
            EventBus.StartListeningEvent<QuickStartGuideMenuSpawnEvent>(OnQuickStartGuideMenuSpawn);
            EventBus.StartListeningEvent<QuickStartGuideMenuDestroyEvent>(OnQuickStartGuideMenuDestroy);
            EventBus.StartListeningEvent<UploadLogMenuEnableEvent>(OnUploadLogMenuEnabled);
            EventBus.StartListeningEvent<UploadLogMenuDisableEvent>(OnUploadLogMenuDisabled);
            EventBus.StartListeningEvent<KeyboardEnableEvent>(OnKeyboardEnable);
            EventBus.StartListeningEvent<KeyboardDisableEvent>(OnKeyboardDisable);
            EventBus.StartListeningEvent<BRBMenuOpenEvent>(OnBRBMenuOpened);
            EventBus.StartListeningEvent<BRBMenuCloseEvent>(OnBRBMenuClosed);

            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);

            EventBus.StartListeningEvent<ConnectedToServerEvent>(
                OnConnectedToServerStatus);

            // An explicit tablet-open request reopens the menu without toggling it, so a visible
            // menu stays open.
            EventBus.StartListeningEvent<OpenTabletEvent>(OnOpenTablet);

            // Seat teleports close the menu only when its last placement no longer matches; see
            // OnTeleportEnterSeat and OnTeleportExitSeat.
            EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(
                OnTeleportEnterSeat);
            EventBus.StartListeningEvent<RequestTeleportExitSeatEvent>(
                OnTeleportExitSeat);
            EventBus.StartListeningEvent<CreateEmojiOptionMenuEvent>(OnReceiveCreateEmojiOptionMenuEvent);

            EventBus.StartListeningEvent<LeaveMeetingDialogOpenedEvent>(OnReceiveLeaveMeetingDialogOpenedEvent);
            EventBus.StartListeningEvent<CleanRoomDialogOpenedEvent>(OnReceiveCleanRoomDialogOpenedEvent);

            // Host-control events can arrive before the menu exists, which is why their handlers
            // only cache state in that case.
            EventBus.StartListeningEvent<HostControlBeRequestedToLockLaserEvent>(OnHostControlBeRequestedToLockLaserEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMuteEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLock3dDrawingEvent>(OnHostControlBeRequestedToLock3dDrawingEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnHostControlBeRequestedToLockSnapshotEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StartListeningEvent<HostControlRequestToSetHostControlGenieBtnStatusEvent>(OnHostControlRequestToSetHostControlGenieBtnStatusEvent);

            EventBus.StartListeningEvent<OpenModelMenuEvent>(OnOpenModelMenu);
            EventBus.StartListeningEvent<ReopenModelMenuEvent>(OnReopenModelMenu);
            EventBus.StartListeningEvent<CloseModelMenuEvent>(OnCloseModelMenu);
            EventBus.StartListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
        }

        /// <summary>
        /// Unregisters everything OnEnable added, then notifies the menu and destroys it.
        /// Re-enabling therefore starts with no menu, and the next open creates a fresh one.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<ScreenCaptureObjectSpawnEvent>(OnScreenCaptureSpawn);
            EventBus.StopListeningEvent<ScreenCaptureObjectDestroyEvent>(OnScreenCaptureDestroy);
            EventBus.StopListeningEvent<QuickStartGuideMenuSpawnEvent>(OnQuickStartGuideMenuSpawn);
            EventBus.StopListeningEvent<QuickStartGuideMenuDestroyEvent>(OnQuickStartGuideMenuDestroy);
            EventBus.StopListeningEvent<UploadLogMenuEnableEvent>(OnUploadLogMenuEnabled);
            EventBus.StopListeningEvent<UploadLogMenuDisableEvent>(OnUploadLogMenuDisabled);
            EventBus.StopListeningEvent<KeyboardEnableEvent>(OnKeyboardEnable);
            EventBus.StopListeningEvent<KeyboardDisableEvent>(OnKeyboardDisable);
            EventBus.StopListeningEvent<BRBMenuOpenEvent>(OnBRBMenuOpened);
            EventBus.StopListeningEvent<BRBMenuCloseEvent>(OnBRBMenuClosed);

            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);

            EventBus.StopListeningEvent<ConnectedToServerEvent>(OnConnectedToServerStatus);

            EventBus.StopListeningEvent<OpenTabletEvent>(OnOpenTablet);

            EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnTeleportEnterSeat);
            EventBus.StopListeningEvent<RequestTeleportExitSeatEvent>(OnTeleportExitSeat);

            EventBus.StopListeningEvent<CreateEmojiOptionMenuEvent>(OnReceiveCreateEmojiOptionMenuEvent);

            EventBus.StopListeningEvent<LeaveMeetingDialogOpenedEvent>(OnReceiveLeaveMeetingDialogOpenedEvent);
            EventBus.StopListeningEvent<CleanRoomDialogOpenedEvent>(OnReceiveCleanRoomDialogOpenedEvent);

            EventBus.StopListeningEvent<HostControlBeRequestedToLockLaserEvent>(OnHostControlBeRequestedToLockLaserEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToMuteEvent>(OnHostControlBeRequestedToMuteEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLock3dDrawingEvent>(OnHostControlBeRequestedToLock3dDrawingEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockSnapshotEvent>(OnHostControlBeRequestedToLockSnapshotEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockEmojiEvent>(OnHostControlBeRequestedToLockEmojiEvent);
            EventBus.StopListeningEvent<HostControlRequestToSetHostControlGenieBtnStatusEvent>(OnHostControlRequestToSetHostControlGenieBtnStatusEvent);

            EventBus.StopListeningEvent<OpenModelMenuEvent>(OnOpenModelMenu);
            EventBus.StopListeningEvent<ReopenModelMenuEvent>(OnReopenModelMenu);
            EventBus.StopListeningEvent<CloseModelMenuEvent>(OnCloseModelMenu);
            EventBus.StopListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);

            VRMeetingControllerHotKeyManager.instance.UnregisterAppMenuButtonCommand(genieMenuCommand,
                Command.TriggerHand.Either);

            UnregisterOpenCloseGenieMenuGesture();

            // The bool conversion of UnityEngine.Object is false for a destroyed or missing menu,
            // so teardown is skipped when there is nothing to remove.
            if (mainMenu)
            {
                mainMenu.OnMainMenuDeviceDisabled();
                Destroy(mainMenu.gameObject);
            }
        }

        /// <summary>
        /// Toggle with three cases: with no menu yet, one is created; a visible menu is closed; an
        /// existing hidden menu is reopened. Only this method raises MenuOpenEvent or
        /// MenuCloseEvent; the event-driven reopen and close helpers raise neither.
        /// </summary>
        public void OpenCloseGenieMenu()
        {
            if (mainMenu == null)
            {
                EventBus.TriggerEvent(new MenuOpenEvent());
                CreateGenieMenu();
                return;
            }

            if (mainMenu.isActiveAndEnabled)
            {
                EventBus.TriggerEvent(new MenuCloseEvent());
                CloseGenieMenu();
                return;
            }
            EventBus.TriggerEvent(new MenuOpenEvent());
            OpenGenieMenu();
        }

        /// <summary>
        /// Right hand, victory gesture, hand orientation outward. The timer command wraps the same
        /// OpenCloseGenieMenu toggle that the controller button uses.
        /// </summary>
        private void RegisterOpenCloseGenieMenuGesture()
        {
            TimerGestureCommand t = new TimerGestureCommand(0.5f, OpenCloseGenieMenu, Hand.RIGHT);
            openCloseGenieMenuGestureChecker = new GestureChecker(GestureType.Victory,
                GestureChecker.HandMode.Right, GestureChecker.HandOrientation.Outward, t);
            VRMeetingHandTrackingManager.instance.RegisterGestureChecker(openCloseGenieMenuGestureChecker);
        }

        private void UnregisterOpenCloseGenieMenuGesture()
        {
            VRMeetingHandTrackingManager.instance.UnregisterGestureChecker(openCloseGenieMenuGestureChecker);
        }

        /// <summary>
        /// Used by the reopen events. It creates the menu if none exists and shows it if it is
        /// hidden. It leaves an already visible menu alone, so it never closes the menu.
        /// </summary>
        private void CreateOrReOpenGenieMenu()
        {
            if (mainMenu == null)
            {
                CreateGenieMenu();
                return;
            }

            if (!mainMenu.isActiveAndEnabled)
            {
                OpenGenieMenu();
            }
        }

        /// <summary>
        /// True when the tablet progress flag is not yet set. Otherwise it is true only when this
        /// component has not opened the tablet and either always-show-tutorial or demo mode is on.
        /// Example: with progress set, hasEverOpenTablet false and demoMode true, the result is
        /// false || (true &amp;&amp; true), which is true.
        /// </summary>
        private bool ShouldShowCalloutHint()
        {
            bool alwayShowCalloutHint =
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial;
            bool isDemoMode = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
            return !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingTablet ||
                   (!hasEverOpenTablet && (alwayShowCalloutHint || isDemoMode));
        }

        /// <summary>
        /// Instantiates the prefab as a child of this object, keeping the prefab's local pose. It
        /// wires the move handler and the keyboard spawner to the menu, then opens it. Button
        /// states are layered afterwards: host-control is disabled for non-hosts, model-menu is
        /// disabled, and SetGenieMenuBtnStatus runs last so an assigned host's button ends up
        /// Normal.
        /// </summary>
        private void CreateGenieMenu()
        {
            GameObject menuPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.mainMenuPrefab;
            var menu = Instantiate(menuPrefab, transform, false);

            mainMenu = menu.GetComponent<MainMenuController>();

            genieMoveHandler = menu.GetComponentInChildren<GenieMoveHandler>();
            // The keyboard spawner receives the new menu reference; OnKeyboardDisable later checks
            // its IsMainMenuOverriden flag.
            inRoomKeyBoardSpawner.MainMenu = mainMenu;

            OpenGenieMenu();

            Debug.Log("[MainMenuDevice][CreateGenieMenu] Is user host : " +
                      VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost);
            if (!VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost)
            {
                mainMenu.SetGenieBtnState<HostControlGenieButtonController>(BtnState.Disabled);
            }


            // Announces the menu transform to other listeners and starts the model-menu button as
            // Disabled. The model-menu event handlers change that state later.
            if (null != mainMenu)
            {
                EventBus.TriggerEvent(new RetrieveMainMenuEvent(mainMenu.transform));
                mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Disabled);
            }
            else
            {
                Debug.LogError("Create genie menu failed");
            }

            SetGenieMenuBtnStatus();
        }

        /// <summary>
        /// The object is activated before SetTabletPos because that method returns early for an
        /// inactive menu. Since &amp;&amp; binds tighter than ||, isSittingAroundTable reads as
        /// (seated at a Small, Medium or Large table) || (a current table exists and the user is in
        /// its near area). The seat check also short-circuits the read of the table data when there
        /// is no seat.
        /// </summary>
        private void OpenGenieMenu()
        {
            isMenuOpened = true;
            mainMenu.gameObject.SetActive(true);

            bool isSittingAroundTable =
                null != TableDevice.CurrentTeleportedEnterSeat &&
                (TableDevice.CurrentTableData.tableSize == TableSize.Small ||
                    TableDevice.CurrentTableData.tableSize == TableSize.Medium ||
                    TableDevice.CurrentTableData.tableSize == TableSize.Large) ||
                null != TableDevice.CurrentTable && TableDevice.CurrentTable.IsUserAtNearArea;

            SetTabletPos(
                isSittingAroundTable);

            // Button states are reapplied after Open, so the cached locks are applied on top of
            // anything Open changes.
            mainMenu.Open();

            SetGenieMenuBtnStatus();
        }

        /// <summary>
        /// Does nothing when there is no menu or it is already hidden, so repeated close events
        /// have no further effect.
        /// </summary>
        private void CloseGenieMenu()
        {
            if (mainMenu == null || !mainMenu.isActiveAndEnabled)
            {
                return;
            }

            if (genieMoveHandler)
            {
                genieMoveHandler.OnCloseGenieMenu();
            }

            // Moves the menu back under this device before hiding it; SetParent keeps its world
            // pose by default.
            mainMenu.transform.SetParent(transform);
            mainMenu.Close();

            mainMenu.gameObject.SetActive(false);
            isMenuOpened = false;
        }

        /// <summary>
        /// Chooses a placement and scale, then moves the menu through the move handler. Default
        /// placement uses full scale at mainMenuDistance plus mainMenuPosOffset. TableSeat
        /// placement uses the table scale at a distance of 0.8, with only a vertical offset taken
        /// from a target height. In both cases GenieTabletScaledEvent broadcasts the resulting
        /// scale.
        /// </summary>
        private void SetTabletPos(bool isSittingAroundTable)
        {
            if (mainMenu == null || !mainMenu.isActiveAndEnabled || genieMoveHandler == null)
            {
                return;
            }

            mainMenuOpenType = MainMenuOpenType.Default;

            if (isSittingAroundTable)
            {
                mainMenuOpenType = MainMenuOpenType.TableSeat;
            }

            var menuOffsetPos = mainMenuPosOffset;
            var menuDist = mainMenuDistance;

            Vector3 playerAbsPosition;

            if (mainMenuOpenType == MainMenuOpenType.TableSeat)
            {
                mainMenu.transform.localScale = mainMenuLocalScaleOnTable;

                Vector3 cameraPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                Vector3 cameraRootPos = VRSystem.instance.CameraRigRoot.transform.position;

                // Head forward flattened to the horizontal plane; it is used for the target point
                // when the user is near the table without a seat.
                Vector3 cameraForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                cameraForward.y = 0f;
                cameraForward.Normalize();

                Vector3 forward = TableDevice.CurrentTable.transform.position - cameraPos;
                forward.y = 0f;
                forward.Normalize();

                Vector3 absPosition;

                // With no seat, the user qualified through the table's near area. The target is
                // the head position moved down to rig-root height, pushed GenieDistance along the
                // flattened view and raised by GenieHeight. With a seat, the seat's GeniePosition
                // is the target.
                if (TableDevice.CurrentTeleportedEnterSeat == null)
                {
                    absPosition = cameraPos - new Vector3(0f, cameraPos.y, 0f) +
                                  new Vector3(0f, cameraRootPos.y, 0f) +
                                  cameraForward * TableDevice.CurrentTable.GenieDistance +
                                  new Vector3(0f, TableDevice.CurrentTable.GenieHeight, 0f);
                }
                else
                {
                    absPosition = TableDevice.CurrentTeleportedEnterSeat.GeniePosition;
                }

                // Only the target's height is used: the menu goes 0.8 in front, offset vertically
                // by absPosition.y - cameraPos.y. Example: head at 1.6, rig root at 0 and
                // GenieHeight 0.9 give absPosition.y = 0.9 and an offset of -0.7.
                menuDist = 0.8f;
                menuOffsetPos = Vector3.zero;
                menuOffsetPos.y = absPosition.y - cameraPos.y;
            }
            else
            {
                mainMenu.transform.localScale = Vector3.one;
            }

            // The offset is added to the point MenuUtil returns at menuDist in front of the
            // player, and ResetPosition moves the menu there.
            playerAbsPosition = MenuUtil.GetPlayerFrontRelativePosition(menuDist) + menuOffsetPos;

            genieMoveHandler.ResetPosition(playerAbsPosition);
            EventBus.TriggerEvent(new GenieTabletScaledEvent(mainMenu.transform.localScale));
        }

        /// <summary>
        /// Closes the menu only when it was last placed in Default mode; a seat-placed menu stays
        /// open. mainMenuOpenType changes only inside SetTabletPos, so it reflects the most recent
        /// open.
        /// </summary>
        private void OnTeleportEnterSeat(RequestTeleportEnterSeatEvent arg1)
        {
            if (mainMenuOpenType == MainMenuOpenType.TableSeat)
            {
                return;
            }

            CloseGenieMenu();
        }

        /// <summary>
        /// The model-menu button shows Clicked while the menu is visible and Normal while it is
        /// hidden. Nothing happens before the menu exists.
        /// </summary>
        private void OnOpenModelMenu(OpenModelMenuEvent theEvent)
        {
            if (null == mainMenu)
            {
                return;
            }

            if (mainMenu.isActiveAndEnabled)
            {
                mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Clicked);
            }
            else
            {
                mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Normal);
            }
        }

        /// <summary>
        /// Chooses the same states as OnOpenModelMenu, for the reopen event.
        /// </summary>
        private void OnReopenModelMenu(ReopenModelMenuEvent e)
        {
            if (null == mainMenu)
            {
                return;
            }

            if (mainMenu.isActiveAndEnabled)
            {
                mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Clicked);
            }
            else
            {
                mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Normal);
            }
        }

        /// <summary>
        /// Closing the model menu disables its button again, the state CreateGenieMenu starts it
        /// in.
        /// </summary>
        private void OnCloseModelMenu(CloseModelMenuEvent theEvent)
        {
            if (null == mainMenu)
            {
                return;
            }

            mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Disabled);
        }

        /// <summary>
        /// Opening a 3D model file also disables the model-menu button.
        /// </summary>
        private void On3DModelFileClicked(Open3DModelFileEvent theEvent)
        {
            if (null == mainMenu)
            {
                return;
            }

            mainMenu.SetGenieBtnState<ModelMenuGenieButtonController>(BtnState.Disabled);
        }

        /// <summary>
        /// Mirror of OnTeleportEnterSeat: a menu placed for a seat closes when the user leaves it,
        /// while a Default-placed one stays.
        /// </summary>
        private void OnTeleportExitSeat(RequestTeleportExitSeatEvent arg1)
        {
            if (mainMenuOpenType == MainMenuOpenType.Default)
            {
                return;
            }

            CloseGenieMenu();
        }

        /// <summary>
        /// Each reopen handler restores the menu once the covering UI goes away, creating the menu
        /// if needed.
        /// </summary>
        private void OnScreenCaptureDestroy(ScreenCaptureObjectDestroyEvent arg1)
        {
            CreateOrReOpenGenieMenu();
        }

        private void OnQuickStartGuideMenuDestroy(QuickStartGuideMenuDestroyEvent arg1)
        {
            // Only a guide closed by a click brings the menu back; other root causes leave it
            // hidden.
            if (arg1.rootCause == QuickStartGuideMenuDestroyEvent.RootCause.Clicked)
            {
                CreateOrReOpenGenieMenu();
            }
        }

        private void OnUploadLogMenuDisabled(UploadLogMenuDisableEvent arg1)
        {
            CreateOrReOpenGenieMenu();
        }

        private void OnOpenTablet(OpenTabletEvent arg1)
        {
            CreateOrReOpenGenieMenu();
        }

        private void OnKeyboardDisable(KeyboardDisableEvent arg1)
        {
            // Reopens only when the keyboard spawner reports the main menu as overridden. The
            // first check covers an unassigned spawner.
            if (inRoomKeyBoardSpawner && inRoomKeyBoardSpawner.IsMainMenuOverriden)
            {
                CreateOrReOpenGenieMenu();
            }
        }

        private void OnBRBMenuClosed(BRBMenuCloseEvent arg1)
        {
            CreateOrReOpenGenieMenu();
        }

        /// <summary>
        /// Each close handler hides the menu while another UI takes over. CloseGenieMenu ignores a
        /// missing or hidden menu.
        /// </summary>
        private void OnScreenCaptureSpawn(ScreenCaptureObjectSpawnEvent arg1)
        {
            CloseGenieMenu();
        }

        private void OnQuickStartGuideMenuSpawn(QuickStartGuideMenuSpawnEvent arg1)
        {
            CloseGenieMenu();
        }

        private void OnUploadLogMenuEnabled(UploadLogMenuEnableEvent arg1)
        {
            CloseGenieMenu();
        }

        private void OnKeyboardEnable(KeyboardEnableEvent arg1)
        {
            CloseGenieMenu();
        }

        private void OnBRBMenuOpened(BRBMenuOpenEvent arg1)
        {
            CloseGenieMenu();
        }

        private void OnConnectedToServerStatus(ConnectedToServerEvent arg1)
        {
            // Only a serverId of 0 closes the menu; other ids leave it as it is.
            if (arg1.serverId == 0)
            {
                CloseGenieMenu();
            }
        }

        private void OnReceiveCreateEmojiOptionMenuEvent(CreateEmojiOptionMenuEvent theEvent)
        {
            CloseGenieMenu();
        }

        private void OnReceiveLeaveMeetingDialogOpenedEvent(LeaveMeetingDialogOpenedEvent theEvent)
        {
            CloseGenieMenu();
        }

        private void OnReceiveCleanRoomDialogOpenedEvent(CleanRoomDialogOpenedEvent theEvent)
        {
            CloseGenieMenu();
        }

        /// <summary>
        /// While anything other than the menu itself is dragged, every collider on the menu's
        /// active objects is switched off until OnUiStopDrag turns them back on. Dragging the menu
        /// itself changes nothing, and null input only logs an error.
        /// </summary>
        private void OnUiStartDrag(UiStartDragEvent inData)
        {
            if (null == inData || null == inData.DragGo || null == mainMenu)
            {
                Debug.LogError("The data ,the drag game object, or mainMenu is null");
                return;
            }

            if (inData.DragGo.GetInstanceID() == mainMenu.gameObject.GetInstanceID())
            {
                return;
            }

            var collider_list = mainMenu.gameObject.GetComponentsInChildren<Collider>();
            if (null != collider_list)
            {
                for (int nIdx = 0; nIdx < collider_list.Length; nIdx++)
                {
                    collider_list[nIdx].enabled = false;
                }
            }
        }

        /// <summary>
        /// Re-enables the colliders OnUiStartDrag turned off, under the same checks. Comparing the
        /// objects here and the instance IDs there identify the same menu object.
        /// </summary>
        private void OnUiStopDrag(UiStopDragEvent inData)
        {
            if (null == inData || null == inData.DragGo || null == mainMenu)
            {
                Debug.LogError("The data, the drag game object, or mainMenu is null");
                return;
            }

            if (inData.DragGo == mainMenu.gameObject)
            {
                return;
            }

            var collider_list = mainMenu.gameObject.GetComponentsInChildren<Collider>();
            if (null != collider_list)
            {
                for (int nIdx = 0; nIdx < collider_list.Length; nIdx++)
                {
                    collider_list[nIdx].enabled = true;
                }
            }
        }

        /// <summary>
        /// On lock, calls ForceDestroyHandObject on the menu, then disables the laser button on the
        /// next frame. On unlock, the button returns to Normal only if it was locked before, so a
        /// repeated unlock leaves its state alone. The flag is stored even without a menu, for
        /// SetGenieMenuBtnStatus to apply later.
        /// </summary>
        private void OnHostControlBeRequestedToLockLaserEvent(HostControlBeRequestedToLockLaserEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockLaserEvent][Enter] lock : " + inEvent.isLock + ", orig : " + isLaserBtnLock);

            if(null != mainMenu)
            {
                if(inEvent.isLock)
                {
                    mainMenu.ForceDestroyHandObject();
                    
                    StartCoroutine(DelayDisableLaserPenGenieBtn());
                }
                else
                {
                    if(isLaserBtnLock != inEvent.isLock)
                    {
                        mainMenu.SetGenieBtnState<LaserPenGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isLaserBtnLock = inEvent.isLock;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockLaserEvent][Leave] isLaserBtnLock : " + isLaserBtnLock);
        }

        /// <summary>
        /// Same lock pattern for the annotation button, except that a lock disables it at once
        /// without a coroutine.
        /// </summary>
        private void OnHostControlBeRequestedToLockTeamNoteEvent(HostControlBeRequestedToLockTeamNoteEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockTeamNoteEvent][Enter] lock : " + inEvent.isLock + ", orig : " + isTeamNoteBtnLock);

            if(null != mainMenu)
            {
                if(inEvent.isLock)
                {
                    mainMenu.SetGenieBtnState<AnnotationGenieButtonController>(BtnState.Disabled);
                }
                else
                {
                    if(isTeamNoteBtnLock != inEvent.isLock)
                    {
                        mainMenu.SetGenieBtnState<AnnotationGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isTeamNoteBtnLock = inEvent.isLock;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockTeamNoteEvent][Leave] isTeamNoteBtnLock : " + isTeamNoteBtnLock);
        }

        /// <summary>
        /// On a mute request, if the local player is already muted, a Clicked press event is raised
        /// for the mic button's react target. The mic button is then disabled on the next frame. On
        /// unmute, the button returns to Normal only if the flag was set before.
        /// </summary>
        private void OnHostControlBeRequestedToMuteEvent(HostControlBeRequestedToMuteEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToMuteEvent][Enter] mute : " + inEvent.isMute + ", orig : " + isMuteBtnLock);

            if (null != mainMenu)
            {
                if(inEvent.isMute)
                {
                    if (VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
                    {
                        Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToMuteEvent] User was mute now");

                        var menuBtn = mainMenu.GetGenieBtn<MicGenieButtonController>();
                        if(null != menuBtn)
                        {
                            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToMuteEvent] simulate user to click mute button");
                            EventBus.TriggerEvent(new GeneiButtonPressEvent(Hand.RIGHT, default(InputInfo), BtnState.Clicked, GenieButtonReactType.IndFront, menuBtn.ReactTargetMenuPrefab, null, ""));
                        }
                    }
                    
                    StartCoroutine(DelayDisableMuteGenieBtn());
                }
                else
                {
                    if(isMuteBtnLock != inEvent.isMute)
                    {
                        mainMenu.SetGenieBtnState<MicGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isMuteBtnLock = inEvent.isMute;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToMuteEvent][Leave] isMuteBtnLock : " + isMuteBtnLock);
        }

        /// <summary>
        /// On lock, closes the menu's active sub-layer first and disables the drawing button a
        /// frame later. Unlock follows the same rule as the other locks.
        /// </summary>
        private void OnHostControlBeRequestedToLock3dDrawingEvent(HostControlBeRequestedToLock3dDrawingEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLock3dDrawingEvent][Enter] lock : " + inEvent.isLock + ", orig : " + isDrawingBtnLock);

            if(null != mainMenu)
            {
                if(inEvent.isLock)
                {
                    mainMenu.ForceCloseActiveSubLayer();
                    
                    StartCoroutine(DelayDisableDrawingPenGenieBtn());
                }
                else
                {
                    if(isDrawingBtnLock != inEvent.isLock)
                    {
                        mainMenu.SetGenieBtnState<DrawingPenGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isDrawingBtnLock = inEvent.isLock;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLock3dDrawingEvent][Leave] isDrawingBtnLock : " + isDrawingBtnLock);
        }

        /// <summary>
        /// On lock, disables the screen-capture button a frame later with no other side effect.
        /// Unlock works as for the other locks.
        /// </summary>
        private void OnHostControlBeRequestedToLockSnapshotEvent(HostControlBeRequestedToLockSnapshotEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockSnapshotEvent][Enter] lock : " + inEvent.isLock + ", orig : " + isSnapshotBtnLock);

            if(null != mainMenu)
            {
                if(inEvent.isLock)
                {
                    StartCoroutine(DelayDisableScreenCaptureGenieBtn());
                }
                else
                {
                    if(isSnapshotBtnLock != inEvent.isLock)
                    {
                        mainMenu.SetGenieBtnState<ScreenCaptureGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isSnapshotBtnLock = inEvent.isLock;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockSnapshotEvent][Leave] isSnapshotBtnLock : " + isSnapshotBtnLock);
        }

        /// <summary>
        /// Same pattern as the laser lock, applied to the emoji button.
        /// </summary>
        private void OnHostControlBeRequestedToLockEmojiEvent(HostControlBeRequestedToLockEmojiEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockEmojiEvent][Enter] lock : " + inEvent.isLock + ", orig : " + isEmojiBtnLock);

            if(null != mainMenu)
            {
                if(inEvent.isLock)
                {
                    mainMenu.ForceDestroyHandObject();
                    
                    StartCoroutine(DelayDisableEmojiGenieBtn());
                }
                else
                {
                    if(isEmojiBtnLock != inEvent.isLock)
                    {
                        mainMenu.SetGenieBtnState<EmojiGenieButtonController>(BtnState.Normal);
                    }
                }
            }

            isEmojiBtnLock = inEvent.isLock;

            Debug.Log("[MainMenuDevice][OnHostControlBeRequestedToLockEmojiEvent][Leave] isEmojiBtnLock : " + isEmojiBtnLock);
        }

        /// <summary>
        /// Caches the flag before the null check, so the state still reaches a later menu through
        /// SetGenieMenuBtnStatus. When a menu exists, its button is set to Normal or Disabled at
        /// once.
        /// </summary>
        private void OnHostControlRequestToSetHostControlGenieBtnStatusEvent(HostControlRequestToSetHostControlGenieBtnStatusEvent inEvent)
        {
            Debug.Log("[MainMenuDevice][HostControlRequestToSetHostControlGenieBtnStatusEvent] enable : " + inEvent.enable);

            isAssignedHost = inEvent.enable;

            if(null != mainMenu)
            {
                if(inEvent.enable)
                {
                    mainMenu.SetGenieBtnState<HostControlGenieButtonController>(BtnState.Normal);
                }
                else
                {
                    mainMenu.SetGenieBtnState<HostControlGenieButtonController>(BtnState.Disabled);
                }
            }
            else
            {
                Debug.LogError("[MainMenuDevice][HostControlRequestToSetHostControlGenieBtnStatusEvent] main menu is null");
            }
        }

        /// <summary>
        /// Each DelayDisable coroutine waits one frame (yield return null) and then disables its
        /// button, so the disable lands after anything the calls in this frame changed. The
        /// coroutines read the static mainMenu when they resume, not when they start.
        /// </summary>
        private IEnumerator DelayDisableScreenCaptureGenieBtn()
        {
            yield return null;
            
            mainMenu.SetGenieBtnState<ScreenCaptureGenieButtonController>(BtnState.Disabled);
        }

        private IEnumerator DelayDisableLaserPenGenieBtn()
        {
            yield return null;

            mainMenu.SetGenieBtnState<LaserPenGenieButtonController>(BtnState.Disabled);
        }

        private IEnumerator DelayDisableEmojiGenieBtn()
        {
            yield return null;
            mainMenu.SetGenieBtnState<EmojiGenieButtonController>(BtnState.Disabled);
        }
        
        private IEnumerator DelayDisableDrawingPenGenieBtn()
        {
            yield return null;
            mainMenu.SetGenieBtnState<DrawingPenGenieButtonController>(BtnState.Disabled);
        }

        private IEnumerator DelayDisableMuteGenieBtn()
        {
            yield return null;
            mainMenu.SetGenieBtnState<MicGenieButtonController>(BtnState.Disabled);
        }

        /// <summary>
        /// Reapplies the cached host-control state to a new or reopened menu. It only sets locked
        /// buttons to Disabled, and sets the host-control button to Normal when the user is
        /// assigned host. Unlocked flags are not reset here, so those buttons keep whatever state
        /// the menu gives them.
        /// </summary>
        private void SetGenieMenuBtnStatus()
        {
            if(null != mainMenu)
            {
                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isMuteBtnLock : " + isMuteBtnLock);
                if(isMuteBtnLock)
                {
                    mainMenu.SetGenieBtnState<MicGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isLaserBtnLock : " + isLaserBtnLock);
                if(isLaserBtnLock)
                {
                    mainMenu.SetGenieBtnState<LaserPenGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isTeamNoteBtnLock : " + isTeamNoteBtnLock);
                if(isTeamNoteBtnLock)
                {
                    mainMenu.SetGenieBtnState<AnnotationGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isTeamNoteBtnLock : " + isDrawingBtnLock);
                if(isDrawingBtnLock)
                {
                    mainMenu.SetGenieBtnState<DrawingPenGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isSnapshotBtnLock :  " + isSnapshotBtnLock);
                if(isSnapshotBtnLock)
                {
                    mainMenu.SetGenieBtnState<ScreenCaptureGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isEmojiBtnLock :  " + isEmojiBtnLock);
                if(isEmojiBtnLock)
                {
                    mainMenu.SetGenieBtnState<EmojiGenieButtonController>(BtnState.Disabled);
                }

                Debug.Log("[MainMenuDevice][SetGenieMenuBtnStatus] isAssignedHost : " + isAssignedHost);
                if(isAssignedHost)
                {
                    mainMenu.SetGenieBtnState<HostControlGenieButtonController>(BtnState.Normal);
                }
            }
        }
    }
}
