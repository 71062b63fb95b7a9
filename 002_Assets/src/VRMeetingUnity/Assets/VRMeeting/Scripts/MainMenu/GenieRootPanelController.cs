/*
 * Runs the main genie menu: it reacts to genie button presses and file-open events from the
 * EventBus, and creates, reuses, opens, closes and destroys the sub-menus shown in its slots. The
 * slots are the middle panel, the left and mid sublayers, the hand, in front of the player, and
 * custom-attached roots. Per-prefab dictionaries and "active" fields record what is in each slot,
 * and every close path ends in UpdateDefaultContentStatus, which shows the view's default content
 * only when the middle panel and both sublayers are empty. The file viewer or model menu currently
 * being shared is remembered so it can be reopened instead of rebuilt. The controller also records
 * which object id owns touch-pad commands.
 */
using UnityEngine;
using VRMeeting.UI;
using VRMeeting.RenderUnit;
using VRMeeting.Events.UI;
using VRMeeting.Events.Note;
using System.Collections.Generic;
using CommonComponent;

namespace VRMeeting.Menu
{
	/// <summary>
	/// Event subscriptions are made in Start and removed in OnDestroy, so handlers only run between
	/// those two callbacks; mainMenuView must already be set through SetMenuView before OnEnable
	/// and Start use it.
	/// </summary>
	public class MainMenuController : MenuController
	{
		/// <summary>
		/// Cached singleton; Unity's overloaded bool test treats a destroyed controller as missing,
		/// so the getter searches the scene again after the cached one is destroyed.
		/// </summary>
		private static MainMenuController mainMenuController;
		/// <summary>
		/// Set only through SetMenuView; most handlers dereference it without a null check, except
		/// the guarded ones that also test isActiveAndEnabled and DefaultContent.
		/// </summary>
		private MainMenuView mainMenuView;
        /// <summary>
        /// Id of the object that currently owns touch-pad commands; 0 means nobody holds the
        /// registration, see IsAllowRegister.
        /// </summary>
        private int registeredTouchPadCmdInstanceID = 0;

		/// <summary>
		/// Lazily resolves the one scene instance; returns null (after a warning) when none exists,
		/// so callers must handle null.
		/// </summary>
		public static MainMenuController instance
		{
			get
			{
				if(!mainMenuController)
				{
					// FindObjectOfType only returns an active object, so a controller on an
					// inactive GameObject is not found here.
					mainMenuController = FindObjectOfType(typeof (MainMenuController)) as MainMenuController;
					
					if (!mainMenuController)
					{
						Debug.LogWarning("[MainMenuController] There need to be one active MainMenuDevice script on a GameObject in your scene.");
					}
				}
				return mainMenuController;
			}
		}
        /// <summary>
        /// Read-only view of the touch-pad owner id; it changes only through the register and
        /// unregister event handlers.
        /// </summary>
        public int RegisteredTouchPadCmdInstanceID { get => registeredTouchPadCmdInstanceID;}

        #region Genie menu data
        /// <summary>
        /// Maps a middle-panel prefab to the instance built for it, so reopening the same button
        /// reuses that instance rather than instantiating again; entries are removed only in
        /// OnCloseModelMenu.
        /// </summary>
        private Dictionary<GameObject, SubMenuController> middlePannelDic = new Dictionary<GameObject, SubMenuController>();
        /// <summary>
        /// Maps an in-front prefab to its most recent instance; a value may already be destroyed,
        /// which GetExistingMenuController detects and removes.
        /// </summary>
        private Dictionary<GameObject, GameObject> indFrontDic = new Dictionary<GameObject, GameObject>();
        /// <summary>
        /// Maps a custom-attached prefab to its instance, created once on the first event for that
        /// prefab and afterwards only toggled active or inactive.
        /// </summary>
        private Dictionary<GameObject, SubMenuController> customAttachedMenuDic = new Dictionary<GameObject, SubMenuController>();

        /// <summary>
        /// At most one middle-panel menu is tracked at a time; every open path calls
        /// CloseActiveMiddlePanel first.
        /// </summary>
        private SubMenuController activeMiddlePanelSubMenu;
        /// <summary>
        /// True only for dictionary-cached middle-panel menus; OnMiddlePanelSubMenuClosed then runs
        /// the menu's OnDestroyCallback instead of destroying it, while non-recyclable menus are
        /// destroyed unless they are a remembered sharing menu.
        /// </summary>
        private bool isActiveMidPanelRecycable = false;
        /// <summary>
        /// Single left sublayer instance, reused by OpenInLeftSubLayer while it still exists and
        /// destroyed in OnLeftSubLayerClosed.
        /// </summary>
        private SubLayerSubMenuController activeLeftSubLayer;
        private SubMenuController activeMidSubLayer;
        /// <summary>
        /// The single hand-attached menu; a new hand menu destroys the previous one through
        /// HandMenuOccupiedEvent.
        /// </summary>
        private GameObject handObj;

        /// <summary>
        /// Middle-panel viewer recorded at ScreenPreShareEvent time; it survives closing the panel
        /// so the same file can be reopened, until ClearScreenSharingData forgets it.
        /// </summary>
        private SubMenuController screenSharingMenu = null;
        /// <summary>
        /// Key of the shared file, built as underFolder + filename; ReOpenScreenSharingMenu(string)
        /// compares new requests against it.
        /// </summary>
        private string screenSharingFilePathName = string.Empty;
        /// <summary>
        /// Model menu recorded by OnOpenModelMenu so OnReopenModelMenu can show it again; like
        /// screenSharingMenu, it is not destroyed by OnMiddlePanelSubMenuClosed.
        /// </summary>
        private SubMenuController modelSharingMenu = null;
        #endregion

        #region Genie menu panel

        /// <summary>
        /// Looks up the already-created menu for a prefab in the slot named by the react type;
        /// returns null when none exists, when the prefab is null, or for AlignRightHandSide and
        /// Custom, whose instances are not tracked.
        /// </summary>
        public MenuController GetExistingMenuController(GenieButtonReactType genieButtonReactType, GameObject reactTargetMenuPrefab)
        {
            if(null == reactTargetMenuPrefab)
            {
                Debug.LogError("The reactTargetMenuPrefab is null");
                return null;
            }
            Debug.Log("MainMenuController::IsCustomAttachedMenuActive reactType: " + genieButtonReactType.ToString());
            switch (genieButtonReactType)
            {
                case GenieButtonReactType.MiddlePanel:
                    if (middlePannelDic.ContainsKey(reactTargetMenuPrefab))
                        return middlePannelDic[reactTargetMenuPrefab];
                    else
                        return null;
                case GenieButtonReactType.LeftSubLayer:
                    // A sublayer counts as a match when the prefab carries a component of the
                    // active sublayer's exact runtime type, not when it is the same prefab.
                    if (activeLeftSubLayer && null != reactTargetMenuPrefab.GetComponent(activeLeftSubLayer.GetType()))
                        return activeLeftSubLayer;
                    else
                        return null;
                case GenieButtonReactType.MidSubLayer:
                    if (activeMidSubLayer && null != reactTargetMenuPrefab.GetComponent(activeMidSubLayer.GetType()))
                        return activeMidSubLayer;
                    else
                        return null;
                case GenieButtonReactType.Hand:
                    // The hand slot ignores which prefab was asked for and returns whatever hand
                    // menu currently exists.
                    if (handObj)
                        return handObj.GetComponent<MenuController>();
                    else
                        return null;
                case GenieButtonReactType.IndFront:
                    // Unity's overloaded == makes a destroyed instance compare equal to null, so a
                    // stale entry left after the menu destroyed itself is dropped here and
                    // reported as absent.
                    if (indFrontDic.ContainsKey(reactTargetMenuPrefab))
                    {
                        GameObject obj = indFrontDic[reactTargetMenuPrefab];
                        if(null == obj)
                        {
                            indFrontDic.Remove(reactTargetMenuPrefab);
                            return null;
                        }
                        return obj.GetComponent<MenuController>();
                    }
                    else
                        return null;
                // These react types create untracked or externally owned menus, so there is
                // nothing to return.
                case GenieButtonReactType.AlignRightHandSide:
                case GenieButtonReactType.Custom:
                    Debug.LogWarning("Cannot get menu with GenieButtonReactType: " + genieButtonReactType.ToString());
                    return null;
                case GenieButtonReactType.CustomAttached:
                    if (customAttachedMenuDic.ContainsKey(reactTargetMenuPrefab))
                        return customAttachedMenuDic[reactTargetMenuPrefab];
                    else
                        return null;
                default:
                    Debug.LogWarning("GenieButtonReactType: " + genieButtonReactType.ToString() + " not handled in MainMenuController");
                    return null;
            }
        }
		/// <summary>
		/// Closes the sublayers before the middle panel, the same order used by the button and file
		/// handlers.
		/// </summary>
		public void OnMainMenuDeviceDisabled()
		{
            Debug.Log("[MainMenuController]OnMainMenuDeviceDisabled");
            CloseActiveSubLayer();
            CloseActiveMiddlePanel();
        }
        #endregion

        #region unity event functions
        /// <summary>
        /// Announces focus by GameObject name and syncs the waiting indicator, since a request may
        /// have started while this menu was disabled.
        /// </summary>
        void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            // The event message is not known here, so UpdateWaitingStatus passes an empty string
            // with the current waiting flag.
            UpdateWaitingStatus();
		}

        /// <summary>
        /// Pulls the current waiting state from VRMeetingWebProtectManager rather than waiting for
        /// the next WaitForRequestEvent; logs and does nothing when that manager is missing.
        /// </summary>
        private void UpdateWaitingStatus()
        {
            if (null == VRMeetingWebProtectManager.instance)
            {
                Debug.LogError("[WebRequestGenieButtonController] VRMeetingWebProtectManager is null");
                return;
            }

            mainMenuView.OnWaitForRequest(VRMeetingWebProtectManager.instance.IsWaitingForRequest, string.Empty);
        }
        
        /// <summary>
        /// Mirrors OnEnable with a leave-focus event and also announces that the main menu closed.
        /// </summary>
        void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new CloseMainMenuEvent());
        }

		/// <summary>
		/// The view passed in must be a MainMenuView; any other type leaves mainMenuView null.
		/// </summary>
		protected override void SetMenuView(MenuView view)
		{
			mainMenuView = view as MainMenuView;
		}
		
		/// <summary>
		/// The main menu keeps its state in this controller's own fields, so no model is built.
		/// </summary>
		protected override void CreateMenuModel()
		{
			
		}
        
		#endregion

		#region internal event functions & callbacks
        
		/// <summary>
		/// The default content is created before subscribing, so handlers that toggle
		/// DefaultContent find it already present.
		/// </summary>
		void Start()
        {
            // Each of the 17 subscriptions below has a matching StopListeningEvent in OnDestroy;
            // adding a handler means editing both lists.
            mainMenuView.CreateDefaultContent();
            EventBus.StartListeningEvent<GeneiButtonPressEvent> (OnGeneiButtonPressed);
			EventBus.StartListeningEvent<OpenPptFileEvent>(OnOpenPptFile);
			EventBus.StartListeningEvent<OpenModelMenuEvent>(OnOpenModelMenu);
			EventBus.StartListeningEvent<CloseModelMenuEvent>(OnCloseModelMenu);
			EventBus.StartListeningEvent<OpenMovieFileEvent>(OnOpenMovieFile);
			EventBus.StartListeningEvent<OpenPictureFileEvent>(OnOpenPictureFile);
			EventBus.StartListeningEvent<OpenPdfFileEvent>(OnOpenPdfFile);
			EventBus.StartListeningEvent<HandMenuOccupiedEvent>(OnHandMenuOccupied);
			EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
			EventBus.StartListeningEvent<IsBuferingEvent>(OnIsBuffering);
			EventBus.StartListeningEvent<ScreenPreShareEvent>(OnScreenPreShare);
			EventBus.StartListeningEvent<ReopenModelMenuEvent>(OnReopenModelMenu);
            EventBus.StartListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StartListeningEvent<MenuUiRegisterTouchPadCmdEvent>(OnMenuUiRegisterTouchPadCmd);
            EventBus.StartListeningEvent<MenuUiUnRegisterTouchPadCmdEvent>(OnMenuUiUnRegisterTouchPadCmd);
            EventBus.StartListeningEvent<BigScreenSharingMenuCloseBtnClickedEvent>(OnBigScreenSharingMenuCloseBtnClicked);
            EventBus.StartListeningEvent<UnShareFileEvent>(OnFileUnShare);
        }

        /// <summary>
        /// Distance passed to MenuUtil.MoveInFrontOfPlayer when placing IndFront menus; editable in
        /// the inspector, 2 by default.
        /// </summary>
        [SerializeField]
        private float indFrontMenuDistance = 2.0f;

        /// <summary>
        /// Need to set the button state externally since GenieRootMenu not handling ButtonState.Inactive
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inState"></param>
        public void SetGenieBtnState<T>(BtnState inState) where T : GenieButtonController
        {
            Debug.Log("[MainMenuController][SetGenieBtnState] Set button type : " + typeof(T).ToString() + " state to : " + inState.ToString());
            // GetComponentInChildren without includeInactive searches this object and active
            // children only, and returns the first match, so with duplicate button types only one
            // is updated.
            T tBtn = GetComponentInChildren<T>();
            if(null != tBtn)
            {
                tBtn.SetBtnState(inState);
            }
            else
            {
                Debug.LogError("[MainMenuController][SetGenieBtnState] Unable to find button : " + typeof(T).ToString());
            }
        }

        /// <summary>
        /// Returns null when no active child has a T component.
        /// </summary>
        public T GetGenieBtn<T>() where T : GenieButtonController
        {
            return GetComponentInChildren<T>();
        }

        /// <summary>
        /// Unsubscribes every handler registered in Start so the EventBus holds no delegates to a
        /// destroyed controller.
        /// </summary>
        void OnDestroy()
        {
            mainMenuView.DestroyDefaultContent();
            EventBus.StopListeningEvent<GeneiButtonPressEvent> (OnGeneiButtonPressed);
            EventBus.StopListeningEvent<OpenPptFileEvent>(OnOpenPptFile);
            EventBus.StopListeningEvent<OpenModelMenuEvent>(OnOpenModelMenu);
            EventBus.StopListeningEvent<CloseModelMenuEvent>(OnCloseModelMenu);
            EventBus.StopListeningEvent<OpenMovieFileEvent>(OnOpenMovieFile);
            EventBus.StopListeningEvent<OpenPictureFileEvent>(OnOpenPictureFile);
            EventBus.StopListeningEvent<OpenPdfFileEvent>(OnOpenPdfFile);
            EventBus.StopListeningEvent<HandMenuOccupiedEvent>(OnHandMenuOccupied);
			EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
			EventBus.StopListeningEvent<IsBuferingEvent>(OnIsBuffering);
			EventBus.StopListeningEvent<ScreenPreShareEvent>(OnScreenPreShare);
			EventBus.StopListeningEvent<ReopenModelMenuEvent>(OnReopenModelMenu);
            EventBus.StopListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StopListeningEvent<MenuUiRegisterTouchPadCmdEvent>(OnMenuUiRegisterTouchPadCmd);
            EventBus.StopListeningEvent<MenuUiUnRegisterTouchPadCmdEvent>(OnMenuUiUnRegisterTouchPadCmd);
            EventBus.StopListeningEvent<BigScreenSharingMenuCloseBtnClickedEvent>(OnBigScreenSharingMenuCloseBtnClicked);
            EventBus.StopListeningEvent<UnShareFileEvent>(OnFileUnShare);
        }

        /// <summary>
        /// Central dispatcher for genie buttons: the react type picks the slot, and btnState
        /// decides whether to open (Clicked) or close. Every handled path ends with
        /// UpdateDefaultContentStatus.
        /// </summary>
        void OnGeneiButtonPressed(GeneiButtonPressEvent theEvent)
		{
            // A null target would make every branch below fail on Instantiate or on a dictionary
            // key, so the event is rejected up front.
            if(null == theEvent.reactTargetObj)
            {
                Debug.LogError("The button event sends a null target object! Please check the button settings");
                return;
            }

            Debug.Log("MainMenuController::OnGeneiButtonPressed reactType: " + theEvent.reactType.ToString());
            switch (theEvent.reactType)
            {
                case GenieButtonReactType.MiddlePanel:
                    // 1. close existing active menu
                    CloseActiveSubLayer();
                    // Both slots are cleared for any state, so a non-Clicked press of a
                    // middle-panel button acts as a close.
                    CloseActiveMiddlePanel();

                    // 2. open middle panel menu
                    
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        // try open
                        if (!middlePannelDic.ContainsKey(theEvent.reactTargetObj))
                        {
                            // Create if not found
                            SubMenuController newMiddlePanelSubMenu = CreateMiddlePanelMenu(theEvent);
                            middlePannelDic[theEvent.reactTargetObj] = newMiddlePanelSubMenu;
                        }
                        // The first click on a prefab builds and caches its instance; later clicks
                        // reactivate that same instance.
                        activeMiddlePanelSubMenu = middlePannelDic[theEvent.reactTargetObj];
                        // Marks the menu as cached, so closing it later runs its destroy callback
                        // instead of destroying the object.
                        isActiveMidPanelRecycable = true;
                        middlePannelDic[theEvent.reactTargetObj].gameObject.SetActive(true);
                        // Init runs after SetActive(true), so the menu initialises on an active
                        // GameObject.
                        activeMiddlePanelSubMenu.Init();

                        EventBus.TriggerEvent(new SubMenuOpenEvent());
                    }
                    else
                    {
                        // could be still in poperating (IsOn == false) during above closing
                        // if the sharing is still returning (previous closing animation is still playing),
                        // re-open the object
                        if (null != screenSharingMenu && !screenSharingMenu.isActiveAndEnabled)
                        {
                            /// same as <see cref="OnOpenPptFile(OpenPptFileEvent)"/>
                            ReOpenScreenSharingMenu();
                        }
                    }
                    break;
                case GenieButtonReactType.LeftSubLayer:
                    // CloseActiveSubLayer closes both the left and the mid sublayer, so the two
                    // never stay open together through this path.
                    CloseActiveSubLayer();
                    // Clicked set has already been filtered out by HandMenuTrigger
                    // Should not on Hand Menu because hand menu trigger still get pressed value
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        OpenInLeftSubLayer(theEvent);
                    }
                    break;
                case GenieButtonReactType.MidSubLayer:
                    CloseActiveSubLayer();
                    // Clicked set has already been filtered out by HandMenuTrigger
                    // Should not on Hand Menu because hand menu trigger still get pressed value
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        OpenInMidSubLayer(theEvent);
                    }
                    break;
				case GenieButtonReactType.Hand:
                    // Since supporting only 1 instance open, destory from last
                    EventBus.TriggerEvent<HandMenuOccupiedEvent>(new HandMenuOccupiedEvent());
                    // Runs after HandMenuOccupiedEvent has already destroyed any previous hand
                    // menu in OnHandMenuOccupied, so only one exists.
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        handObj = Instantiate(theEvent.reactTargetObj);

                        // Parenting with worldPositionStays false keeps the prefab's local pose
                        // relative to the controller object of the pressing hand, so the menu
                        // follows that controller.
                        handObj.transform.SetParent(MenuUtil.GetControlOfHand(theEvent.hand, theEvent.info).controlManager.ControllerObj.transform, false);

                        AssignSubMenuInfo(handObj, theEvent);
                        InitSubMenu(handObj);
                    }
                    break;
				case GenieButtonReactType.IndFront:
                    // Any earlier instance for this prefab is destroyed whether the new state
                    // opens or closes, so at most one per prefab exists.
                    if (indFrontDic.ContainsKey(theEvent.reactTargetObj))
                    {
                        Destroy(indFrontDic[theEvent.reactTargetObj]);
                    }
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        // Create if not found
                        GameObject newSubMenuGObj = Instantiate(theEvent.reactTargetObj);
                        // Placed indFrontMenuDistance ahead of the player, then moved 0.1 units
                        // along its own negative x; with the default of 2 the menu ends up 2 units
                        // ahead and 0.1 units to the left.
                        MenuUtil.MoveInFrontOfPlayer(newSubMenuGObj.transform, indFrontMenuDistance);
                        newSubMenuGObj.transform.Translate(-0.1f, 0, 0);

                        AssignSubMenuInfo(newSubMenuGObj, theEvent);
                        InitSubMenu(newSubMenuGObj);
                        // Stores the new instance over the destroyed one, so
                        // GetExistingMenuController finds the latest menu for this prefab.
                        indFrontDic[theEvent.reactTargetObj] = newSubMenuGObj;
                    }
                    else
                    {
                        UnInitSubMenu(theEvent.reactTargetObj);
                    }
                    break;
                case GenieButtonReactType.AlignRightHandSide:
                    // Creating and closing notes is handed to other listeners through events; any
                    // state other than Clicked and Pressed does nothing.
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        EventBus.TriggerEvent(new CreateNoteMenuEvent(theEvent, transform));
                    }
                    else if (theEvent.btnState == BtnState.Pressed)
                    {
                        EventBus.TriggerEvent(new CloseCurrentNoteEvent());
                    }
                    break;
                case GenieButtonReactType.Custom:
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        // Custom menus are not stored anywhere, so this controller never closes
                        // them and GetExistingMenuController cannot return them.
                        GameObject newSubMenuGObj = Instantiate(theEvent.reactTargetObj);
                        AssignSubMenuInfo(newSubMenuGObj, theEvent);
                        InitSubMenu(newSubMenuGObj);
                    }
                    break;
                case GenieButtonReactType.CustomAttached:
                    if (null == theEvent.reactTargetObj)
                    {
                        Debug.LogError("The button event sends a null target object! Please check the button settings");
                        return;
                    }
                    // The instance is built on the first event for this prefab even if that event
                    // is a close, and then kept for the controller's lifetime.
                    if (!customAttachedMenuDic.ContainsKey(theEvent.reactTargetObj))
                    {
                        SubMenuController newCustomAttachedSubMenu = CreateCustomAttachedSubMenu(theEvent);
                        customAttachedMenuDic[theEvent.reactTargetObj] = newCustomAttachedSubMenu;
                    }

                    // Opening runs Init before activation and closing runs UnInit before
                    // deactivation, so the menu always handles these while its GameObject is still
                    // active.
                    if (theEvent.btnState == BtnState.Clicked)
                    {
                        customAttachedMenuDic[theEvent.reactTargetObj].Init();
                        customAttachedMenuDic[theEvent.reactTargetObj].gameObject.SetActive(true);
                    }
                    else
                    {
                        customAttachedMenuDic[theEvent.reactTargetObj].UnInit();
                        customAttachedMenuDic[theEvent.reactTargetObj].gameObject.SetActive(false);
                    }
                    break;
                case GenieButtonReactType.Annotation:
                    if (BtnState.Clicked == theEvent.btnState)
                    {
                        EventBus.TriggerEvent(new Events.Annotation.ShowEmptyAnnotationEvent(transform, theEvent.onDestroyCallback));
                    }
                    else if (theEvent.btnState == BtnState.Pressed)
                    {
                        EventBus.TriggerEvent(new Events.Annotation.CloseCurrentAnnotationEvent());
                    }
                    // Fired for every annotation state, including the close path.
                    EventBus.TriggerEvent(new SubMenuOpenEvent());
                    break;
                default:
                    Debug.LogWarning("GenieButtonReactType: " + theEvent.reactType.ToString() + " not handled in MainMenuController");
                    break;
            }
            // Recomputes default-content visibility after any slot change above.
            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Sets the hand and replaces the menu's destroy callback with the event's callback
        /// followed by UpdateDefaultContentStatus. When the event's callback is null, delegate
        /// combination leaves only UpdateDefaultContentStatus.
        /// </summary>
        public void AssignSubMenuInfo(GameObject obj, GeneiButtonPressEvent theEvent)
        {
            SubMenuController subMenu = obj.GetComponent<SubMenuController>();
            if (subMenu)
            {
                subMenu.Hand = theEvent.hand;
                subMenu.OnDestroyCallback = theEvent.onDestroyCallback;
                // Any callback the instance had before this call is discarded, because the
                // assignment above overwrote it.
                subMenu.OnDestroyCallback = subMenu.OnDestroyCallback + UpdateDefaultContentStatus;
            }
        }

        /// <summary>
        /// No-op when the object has no SubMenuController.
        /// </summary>
        public void InitSubMenu(GameObject obj)
        {
            SubMenuController subMenu = obj.GetComponent<SubMenuController>();
            if (subMenu)
            {
                subMenu.Init();
            }
        }

        /// <summary>
        /// No-op when the object has no SubMenuController.
        /// </summary>
        public void UnInitSubMenu(GameObject obj)
        {
            SubMenuController subMenu = obj.GetComponent<SubMenuController>();
            if (subMenu)
            {
                subMenu.UnInit();
            }
        }

        /// <summary>
        /// Create and manage the custom attached sub menu, since we need to activate it anyway
        /// Note that this menu's lifecycle is different from MiddlePanel menu's lifecycle
        /// </summary>
        /// <param name="theEvent"></param>
        /// <returns></returns>
        private SubMenuController CreateCustomAttachedSubMenu(GeneiButtonPressEvent theEvent)
        {
            // Create if not found
            GameObject newSubMenuGObj = Instantiate(theEvent.reactTargetObj);
            // Parented under the view's custom-attached root with local values kept; the caller
            // runs Init and activation, not this method.
            newSubMenuGObj.transform.SetParent(mainMenuView.CustomAttachedMenuRoot, false);

            AssignSubMenuInfo(newSubMenuGObj, theEvent);

            // SubMenuOpenEvent fires once here, at creation, not on each later activation.
            EventBus.TriggerEvent(new SubMenuOpenEvent());

            // May return null if the prefab lacks a SubMenuController, which the caller would then
            // store in the dictionary.
            return newSubMenuGObj.GetComponent<SubMenuController>();
        }

        /// <summary>
        /// Create and manage the Middle panel subMenu
        /// </summary>
        /// <param name="theEvent"></param>
        /// <returns></returns>
        private SubMenuController CreateMiddlePanelMenu(GeneiButtonPressEvent theEvent)
        {
            // Create if not found
            GameObject newSubMenuGObj = Instantiate(theEvent.reactTargetObj);
            // Parented under the middle-panel root; the caller activates it, runs Init and marks
            // it recyclable.
            newSubMenuGObj.transform.SetParent(mainMenuView.MiddlePanelRoot, false);

            AssignSubMenuInfo(newSubMenuGObj, theEvent);

            return newSubMenuGObj.GetComponent<SubMenuController>();
        }

        /// <summary>
        /// Reuses the remembered viewer only when the requested key equals the recorded one: folder
        /// "Shared/" plus "deck.pptx" matches a recorded "Shared/deck.pptx" and returns true; any
        /// other key returns false so the caller builds a new viewer.
        /// </summary>
        private bool ReOpenScreenSharingMenu(string filePathName)
        {
            if(filePathName != screenSharingFilePathName)
            {
                return false;
            }
            ReOpenScreenSharingMenu();
            return true;
        }

        /// <summary>
        /// Makes the remembered sharing viewer the active middle panel again; it expects
        /// screenSharingMenu to be set.
        /// </summary>
        private void ReOpenScreenSharingMenu()
        {
            screenSharingMenu.Init();
            screenSharingMenu.Open();
            activeMiddlePanelSubMenu = screenSharingMenu;
        }

        /// <summary>
        /// Builds a file viewer in the middle panel and makes it active but not recyclable. The
        /// destroy callback is not assigned here, so closing destroys it unless a later
        /// ScreenPreShareEvent records it as screenSharingMenu.
        /// </summary>
        private GameObject CreateSharingMenuInMiddlePanel(GameObject reactTargetObj, string filePathName)
        {
            // Open event is announced before the viewer is instantiated and initialised.
            EventBus.TriggerEvent(new SubMenuOpenEvent());
            // Create subMenu for sharing screen
            GameObject newSubMenuGObj = Instantiate(reactTargetObj);
            newSubMenuGObj.transform.SetParent(mainMenuView.MiddlePanelRoot, false);

            SubMenuController subMenu = newSubMenuGObj.GetComponent<SubMenuController>();
            subMenu.Init();
            activeMiddlePanelSubMenu = subMenu;
            // Non-recyclable, so OnMiddlePanelSubMenuClosed chooses between destroying it and
            // keeping it as a sharing menu.
            isActiveMidPanelRecycable = false;
            return newSubMenuGObj;
        }

		/// <summary>
		/// Reuses the existing left sublayer while it still exists, otherwise builds one, then
		/// announces and opens it; Init always runs before Open.
		/// </summary>
		private void OpenInLeftSubLayer(GeneiButtonPressEvent theEvent)
		{
            // Currently only support 1 instance in left menu
            if (!activeLeftSubLayer)
            {
                GameObject newSubLayerGObj = Instantiate(theEvent.reactTargetObj);
                newSubLayerGObj.transform.SetParent(mainMenuView.LeftSubLayerLayoutData.transform, false);
                SubLayerSubMenuController subLayer = newSubLayerGObj.GetComponent<SubLayerSubMenuController>();

                AssignSubMenuInfo(newSubLayerGObj, theEvent);
                // Appends LeftSubLayerDestroyCallback after the event's callback and
                // UpdateDefaultContentStatus set by AssignSubMenuInfo.
                subLayer.OnDestroyCallback = subLayer.OnDestroyCallback + LeftSubLayerDestroyCallback;

                // Gives the sublayer the off-screen position from the view's layout data; the mid
                // sublayer has no such step.
                subLayer.SetInactivePosition(mainMenuView.LeftSubLayerLayoutData.InactivePosition);
                activeLeftSubLayer = subLayer;
            }

            EventBus.TriggerEvent(new LeftSubLayerOpenEvent());

            activeLeftSubLayer.Init();
            activeLeftSubLayer.Open();
		}

        /// <summary>
        /// Same flow as OpenInLeftSubLayer for the mid slot, but without an inactive position, and
        /// it also fires SubMenuOpenEvent.
        /// </summary>
        private void OpenInMidSubLayer(GeneiButtonPressEvent theEvent)
        {
            // Currently only support 1 instance in mid menu
            if (!activeMidSubLayer)
            {
                GameObject newSubLayerGObj = Instantiate(theEvent.reactTargetObj);
                newSubLayerGObj.transform.SetParent(mainMenuView.MidSubLayerLayoutData.transform, false);
                SubMenuController subLayer = newSubLayerGObj.GetComponent<SubMenuController>();

                AssignSubMenuInfo(newSubLayerGObj, theEvent);
                // Appended after AssignSubMenuInfo, so it runs after the event's callback and the
                // default-content refresh.
                subLayer.OnDestroyCallback = subLayer.OnDestroyCallback + MidSubLayerDestroyCallback;

                activeMidSubLayer = subLayer;
            }
            EventBus.TriggerEvent(new MidSubLayerOpenEvent());
            EventBus.TriggerEvent(new SubMenuOpenEvent());

            activeMidSubLayer.Init();
            activeMidSubLayer.Open();
        }

        /// <summary>
        /// Need to set the state of the button externally
        /// In order to avoid hard wiring button state setting to button controller
        /// </summary>
        void LeftSubLayerDestroyCallback ()
		{
            // Button state is reset by whoever listens for LeftSubLayerCloseEvent rather than
            // here.
            Debug.Log("LeftSubLayerDestroyCallback TriggerEvent<LeftSubLayerCloseEvent>");
            EventBus.TriggerEvent(new LeftSubLayerCloseEvent());
            // AllSubLayerClosedEvent is sent only when the other sublayer is also gone; a
            // destroyed mid sublayer compares equal to null through Unity's operator.
            if (null == activeMidSubLayer)
            {
                EventBus.TriggerEvent(new AllSubLayerClosedEvent());
            }
		}

        void MidSubLayerDestroyCallback()
        {
            Debug.Log("MidSubLayerDestroyCallback TriggerEvent<MidSubLayerCloseEvent>");
            EventBus.TriggerEvent(new MidSubLayerCloseEvent());

            // Mirror of the left check: the all-closed event needs the left sublayer to be absent
            // too.
            if (null == activeLeftSubLayer)
            {
                EventBus.TriggerEvent(new AllSubLayerClosedEvent());
            }
        }

        #endregion
        
        #region file clicked in content browser

        /// <summary>
        /// Clears both slots, then either reopens the viewer already sharing this file or builds a
        /// new PPT viewer; the new viewer becomes the sharing menu only when a later
        /// ScreenPreShareEvent records it.
        /// </summary>
        void OnOpenPptFile(OpenPptFileEvent e)
		{
			CloseActiveSubLayer();
			CloseActiveMiddlePanel();

            // Key is plain string concatenation of folder and file name, matching the key
            // OnScreenPreShare stores.
            string filePathName = e.underFolder + e.filename;
            if (!ReOpenScreenSharingMenu(filePathName))
            {
                GameObject newPptViewerPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.pptViewerPrefab;
                GameObject subMenuGObj = CreateSharingMenuInMiddlePanel(newPptViewerPrefab, filePathName);
                GeniePptMenuController pptMenuController = subMenuGObj.GetComponent<GeniePptMenuController>();
                pptMenuController.OpenPptFile(e.filename, e.underFolder);
            }
            UpdateDefaultContentStatus();
        }
        
		/// <summary>
		/// Ignored while the view is missing, disabled or has no default content, the same guard
		/// UpdateDefaultContentStatus uses.
		/// </summary>
		void OnReopenModelMenu(ReopenModelMenuEvent e)
		{
            if(!mainMenuView || !mainMenuView.isActiveAndEnabled || !mainMenuView.DefaultContent)
            {
                return;
            }
            if (null == modelSharingMenu)
            {
                Debug.LogError("Try to Reopen but modelSharingMenu is null");
                return;
            }

            CloseActiveSubLayer();
			CloseActiveMiddlePanel();

            // Reopens the recorded model menu as the active middle panel;
            // isActiveMidPanelRecycable is left as CloseActiveMiddlePanel's callback sets it.
            modelSharingMenu.Init();
            modelSharingMenu.Open();
            activeMiddlePanelSubMenu = modelSharingMenu;

            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Only the middle panel closes here; open sublayers stay.
        /// </summary>
        void On3DModelFileClicked(Open3DModelFileEvent theEvent)
        {
            CloseActiveMiddlePanel();
        }

        /// <summary>
        /// Opens the common model menu by sending itself a Clicked MiddlePanel button event, then
        /// copies the model details from the event onto whichever model menu version the prefab
        /// carries.
        /// </summary>
        void OnOpenModelMenu(OpenModelMenuEvent e)
		{
			if(!mainMenuView || !mainMenuView.isActiveAndEnabled || !mainMenuView.DefaultContent)
			{
				return;
			}
			
			CloseActiveSubLayer();
			CloseActiveMiddlePanel();
            GameObject newSubMenuGObj = VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.modelMenuPrefab;

            // The lines after this read activeMiddlePanelSubMenu straight away, so they rely on
            // this dispatch having already run OnGeneiButtonPressed and set it.
            EventBus.TriggerEvent (new GeneiButtonPressEvent (Hand.RIGHT, new InputInfo(), BtnState.Clicked, 
                GenieButtonReactType.MiddlePanel, newSubMenuGObj, null, ""));

            ModelMenuController modelMenu = activeMiddlePanelSubMenu.GetComponent<ModelMenuController>();
            if(null != modelMenu)
            {
                modelMenu.ModelControlOwner = e.modelControlOwner;
                modelMenu.IsOriginalModel = e.isOriginalModel;
                modelMenu.ScaleFactor = e.scaleFactor;
                modelMenu.CurrentModel = e.currentModel;
                modelMenu.CurrentFileType = e.fileType;
            }
            else
            {
                // Reached when the prefab has no ModelMenuController; it then expects a
                // ModelMenuV2Controller and sets the same five fields on it.
                ModelMenuV2Controller modelMenuV2 = activeMiddlePanelSubMenu.GetComponent<ModelMenuV2Controller>();
                modelMenuV2.ModelControlOwner = e.modelControlOwner;
                modelMenuV2.IsOriginalModel = e.isOriginalModel;
                modelMenuV2.ScaleFactor = e.scaleFactor;
                modelMenuV2.CurrentModel = e.currentModel;
                modelMenuV2.CurrentFileType = e.fileType;
            }

            // Remembered so OnReopenModelMenu can show it again, and so OnMiddlePanelSubMenuClosed
            // leaves it in place.
            modelSharingMenu = activeMiddlePanelSubMenu;
            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Handles only the active middle panel: the first model menu version is destroyed and
        /// forgotten, while V2 is only hidden and stays in middlePannelDic for reuse. Any other
        /// active menu is left untouched.
        /// </summary>
        void OnCloseModelMenu(CloseModelMenuEvent e)
        {
			ModelMenuController modelMenu = activeMiddlePanelSubMenu as ModelMenuController;
			if(modelMenu != null)
			{
                // Tells the menu that sharing stopped before it is closed.
                modelMenu.StopShareByOther();

                // Drops the cache entry so the next open builds a fresh instance instead of
                // reusing a destroyed one.
                foreach (KeyValuePair<GameObject, SubMenuController> pair in middlePannelDic)
                {
                    if (pair.Value == modelMenu)
                    {
                        middlePannelDic.Remove(pair.Key);
                        // Breaking right after Remove keeps the enumerator from advancing over a
                        // modified dictionary, which would throw.
                        break;
                    }
                }

                // An enabled menu plays its close and is destroyed in the completion callback; a
                // disabled one cannot play its close, so it is destroyed at once.
                if (modelMenu.isActiveAndEnabled)
				{
                    modelMenu.Close(() => {Destroy(modelMenu.gameObject);});
				}
				else
				{
					Destroy(modelMenu.gameObject);
				}
				
				activeMiddlePanelSubMenu = null;
				UpdateDefaultContentStatus();
				return;
			}
			
			ModelMenuV2Controller modelMenuV2 = activeMiddlePanelSubMenu as ModelMenuV2Controller;
			if(modelMenuV2 != null)
			{
                modelMenuV2.StopShareByOther();

				if(modelMenuV2.isActiveAndEnabled)
                {
                    // V2 is deactivated after its close completes rather than destroyed, so its
                    // middlePannelDic entry stays usable.
                    modelMenuV2.Close(()=>{modelMenuV2.gameObject.SetActive(false); });
				}else
				{
					modelMenuV2.gameObject.SetActive(false);
				}

                activeMiddlePanelSubMenu = null;
				UpdateDefaultContentStatus();
				return;
			}
        }

        /// <summary>
        /// Same flow as OnOpenPptFile with the movie viewer prefab; a new viewer only loads a
        /// thumbnail for the file.
        /// </summary>
        void OnOpenMovieFile(OpenMovieFileEvent inData)
        {
			CloseActiveSubLayer();
			CloseActiveMiddlePanel();
            string filePathName = inData.underFolder + inData.filename;
            if (!ReOpenScreenSharingMenu(filePathName))
            {
                GameObject newMovieViewerPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.movieMenuPrefab;
                GameObject subMenuGObj = CreateSharingMenuInMiddlePanel(newMovieViewerPrefab, filePathName);
                GenieMovieMenuController movieMenuController = subMenuGObj.GetComponent<GenieMovieMenuController>();
                movieMenuController.OpenThumbnail(inData.filename, inData.underFolder);
            }
            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Same flow as OnOpenPptFile with the picture viewer; the event's blob info is passed on
        /// with the file.
        /// </summary>
        void OnOpenPictureFile(OpenPictureFileEvent inData)
        {
			CloseActiveSubLayer();
			CloseActiveMiddlePanel();
            string filePathName = inData.underFolder + inData.filename;
            if (!ReOpenScreenSharingMenu(filePathName))
            {
                GameObject newPicViewerPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.picMenuPrefab;
                GameObject subMenuGObj = CreateSharingMenuInMiddlePanel(newPicViewerPrefab, filePathName);
                GeniePicMenuController pictureMenuController = subMenuGObj.GetComponent<GeniePicMenuController>();
                pictureMenuController.OpenPicFile(inData.filename, inData.underFolder, inData.fileBlobInfoData);
            }
            UpdateDefaultContentStatus();
        }

		/// <summary>
		/// Same flow as OnOpenPptFile with the PDF viewer; the event's blob data is passed on with
		/// the file.
		/// </summary>
		void OnOpenPdfFile(OpenPdfFileEvent inEvent)
		{
            CloseActiveSubLayer();
            CloseActiveMiddlePanel();
            string filePathName = inEvent.underFolder + inEvent.filename;
            if (!ReOpenScreenSharingMenu(filePathName))
            {
                GameObject newPdfViewerPrefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.pdfViewerPrefab;
                GameObject subMenuGObj = CreateSharingMenuInMiddlePanel(newPdfViewerPrefab, filePathName);
                GeniePdfMenuController pdfMenuController = subMenuGObj.GetComponent<GeniePdfMenuController>();
                pdfMenuController.OpenPdfFile(inEvent.filename, inEvent.underFolder, inEvent.blobData);
            }
            UpdateDefaultContentStatus();
        }
        #endregion

        #region hand clicked in content browser
        
		/// <summary>
		/// Also triggered by this controller before a new hand menu is built, which makes the hand
		/// slot single-instance.
		/// </summary>
		void OnHandMenuOccupied(HandMenuOccupiedEvent theEvent)
		{
            if (handObj != null)
            {
                // handObj keeps the reference, but Unity treats it as null once destroyed, so the
                // checks on it still work.
                Destroy(handObj);
            }
        }

        /// <summary>
        /// Forwards the waiting flag and message to the view.
        /// </summary>
        void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            mainMenuView.OnWaitForRequest(theEvent.startWaiting, theEvent.msg);
        }

        /// <summary>
        /// Forwards the buffering flag to the view.
        /// </summary>
        void OnIsBuffering(IsBuferingEvent theEvent)
        {
            mainMenuView.OnIsBuffering(theEvent.isBuffering);
        }

		/// <summary>
		/// Public entry for other code to remove the hand menu without an event.
		/// </summary>
		public void ForceDestroyHandObject()
		{
			if(handObj != null)
			{
				Destroy(handObj);
			}
		}

		/// <summary>
		/// Public wrapper so other code can close both sublayers.
		/// </summary>
		public void ForceCloseActiveSubLayer()
		{
            CloseActiveSubLayer();
		}
        #endregion

        #region clear active object

        /// <summary>
        /// Closes left then mid sublayer. UnInit runs first; an enabled sublayer plays its close
        /// and is destroyed in the callback, while a disabled one is cleaned up immediately.
        /// </summary>
        private void CloseActiveSubLayer()
        {
            if (activeLeftSubLayer != null)
            {
                activeLeftSubLayer.UnInit();
                // A disabled object cannot play its close, so the cleanup callback is called
                // directly to avoid leaving the slot occupied.
                if (activeLeftSubLayer.isActiveAndEnabled)
                {
                    activeLeftSubLayer.Close(OnLeftSubLayerClosed);
                }
                else
                {
                    OnLeftSubLayerClosed();
                }
            }
            if (activeMidSubLayer != null)
            {
                activeMidSubLayer.UnInit();
                if (activeMidSubLayer.isActiveAndEnabled)
                {
                    activeMidSubLayer.Close(OnMidSubLayerClosed);
                    // SubMenuCloseEvent fires only for an animated mid-sublayer close; left
                    // sublayer closes and immediate closes send none.
                    EventBus.TriggerEvent(new SubMenuCloseEvent());
                }
                else
                {
                    OnMidSubLayerClosed();
                }
            }
        }

        /// <summary>
        /// UnInit first, then an animated close for an enabled menu or immediate cleanup for a
        /// disabled one; SubMenuCloseEvent fires only on the animated path.
        /// </summary>
        private void CloseActiveMiddlePanel()
        {
            if (activeMiddlePanelSubMenu != null)
            {
                activeMiddlePanelSubMenu.UnInit();
                if (activeMiddlePanelSubMenu.isActiveAndEnabled)
                {
                    activeMiddlePanelSubMenu.Close(OnMiddlePanelSubMenuClosed);
                    EventBus.TriggerEvent(new SubMenuCloseEvent());
                }
                else
                {
                    OnMiddlePanelSubMenuClosed();
                }
            }
        }

        /// <summary>
        /// Destroys and forgets the left sublayer, then refreshes default content.
        /// </summary>
        private void OnLeftSubLayerClosed()
        {
            if (activeLeftSubLayer != null)
            {
                Destroy(activeLeftSubLayer.gameObject);
                activeLeftSubLayer = null;
            }
            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Destroys and forgets the mid sublayer, then refreshes default content.
        /// </summary>
        private void OnMidSubLayerClosed()
        {
            if (activeMidSubLayer != null)
            {
                Destroy(activeMidSubLayer.gameObject);
                activeMidSubLayer = null;
            }
            UpdateDefaultContentStatus();
        }


        /// <summary>
        /// Clean up
        ///     - <see cref="activeMiddlePanelSubMenu"/>
        ///     - <see cref="isActiveMidPanelRecycable"/>
        /// </summary>
        private void OnMiddlePanelSubMenuClosed()
        {
            if (null != activeMiddlePanelSubMenu)
            {
                Debug.Log("[MainMenuController] OnMiddlePanelSubMenuClosed " + activeMiddlePanelSubMenu.gameObject.ToString());
                // Cached menus are not destroyed; their callback chain from AssignSubMenuInfo,
                // ending in UpdateDefaultContentStatus, runs instead.
                if (isActiveMidPanelRecycable)
                {
					if(null != activeMiddlePanelSubMenu.OnDestroyCallback)
					{
						activeMiddlePanelSubMenu.OnDestroyCallback();
					}
                }
                else if(activeMiddlePanelSubMenu != screenSharingMenu && activeMiddlePanelSubMenu != modelSharingMenu)
                {
                    // Reached only for non-recyclable menus that are neither remembered sharing
                    // menu, such as a viewer that was never shared or one forgotten by
                    // ClearScreenSharingData.
                    Destroy(activeMiddlePanelSubMenu.gameObject);
                }

                // cleanUp
                activeMiddlePanelSubMenu = null;
                // Reset so the next active menu does not inherit the recyclable flag.
                isActiveMidPanelRecycable = false;
            }
			
            UpdateDefaultContentStatus();
        }

        /// <summary>
        /// Shows the default content only when the middle panel and both sublayers are empty or not
        /// active-and-enabled; the hand, in-front, custom and custom-attached menus do not affect
        /// it. With only the left sublayer open, the content is hidden. Does nothing when the view
        /// is missing or disabled.
        /// </summary>
        private void UpdateDefaultContentStatus()
        {
            if (!mainMenuView || !mainMenuView.isActiveAndEnabled || !mainMenuView.DefaultContent)
            {
                return;
            }

            bool hasMidPanelMenu = (activeMiddlePanelSubMenu != null && activeMiddlePanelSubMenu.isActiveAndEnabled);
            bool hasLeftSubLayerMenu = (activeLeftSubLayer != null && activeLeftSubLayer.isActiveAndEnabled);
            bool hasMidSubLayerMenu = (activeMidSubLayer != null && activeMidSubLayer.isActiveAndEnabled);

            // One visible menu in any of the three slots is enough to hide the default content.
            bool showDefaultContent = !hasMidPanelMenu && !hasLeftSubLayerMenu && !hasMidSubLayerMenu;

            mainMenuView.DefaultContent.SetActive(showDefaultContent);
        }

        /// <summary>
        /// Forgets the shared viewer. If it is the menu now shown, it is left in place, and because
        /// it is no longer screenSharingMenu, OnMiddlePanelSubMenuClosed destroys it when it is
        /// later closed.
        /// </summary>
        private void ClearScreenSharingData()
        {
            Debug.Log("[MainMenuController] ClearScreenSharingData");
            if (null != screenSharingMenu && screenSharingMenu != activeMiddlePanelSubMenu)
            {
                Destroy(screenSharingMenu.gameObject);
            }
            // Clearing the key makes later file-open events build a new viewer unless they send an
            // empty key.
            screenSharingMenu = null;
            screenSharingFilePathName = string.Empty;
        }

        /// <summary>
        /// Screen-type files and unknown types clear the shared viewer; model file types keep it.
        /// </summary>
        void OnFileUnShare(UnShareFileEvent theEvent)
        {
            switch (theEvent.fileType)
            {
                case FileType.PowerPoint:
                case FileType.Picture:
                case FileType.Movie:
                case FileType.Pdf:
                    ClearScreenSharingData();
                    break;
                // Model types are skipped because model sharing is tracked in modelSharingMenu,
                // which this handler leaves alone.
                case FileType.Model_glTF:
                case FileType.AssetBundle:
                case FileType.Model_Obj:
                case FileType.Model_Fbx:
                    break;
                default:
                    ClearScreenSharingData();
                    break;
            }
        }

        /// <summary>
        /// Forgets the shared viewer only if it is the menu whose close button was pressed, then
        /// always asks for the file browser to open.
        /// </summary>
        void OnBigScreenSharingMenuCloseBtnClicked(BigScreenSharingMenuCloseBtnClickedEvent theEvent)
        {
            if(screenSharingMenu == theEvent.subMenuController)
            {
                ClearScreenSharingData();
            }
            EventBus.TriggerEvent(new FileBrowserOpenCommandEvent());
        }
        /// <summary>
        /// Records the active middle-panel viewer as the shared one for the file key, notifying any
        /// earlier shared viewer that it is being replaced.
        /// </summary>
        void OnScreenPreShare(ScreenPreShareEvent theEvent)
        {
            ReplacePreviousSharing(ref screenSharingMenu, ref screenSharingFilePathName, theEvent.underFolder + theEvent.filename); 
        }

        /// <summary>
        /// Returns true only when an earlier sharing menu existed and was not the active panel, in
        /// which case it gets ReplaceSharing. Either way the active panel and the new key are
        /// written back through the ref parameters.
        /// </summary>
        private bool ReplacePreviousSharing(ref SubMenuController sharingMenu, ref string sharingFilePathName, string newFilePathName)
        {
            // A previous sharing menu that is also the current active panel is not notified, since
            // it is the one being recorded again.
            bool isSharingMenuExist = null != sharingMenu && sharingMenu != activeMiddlePanelSubMenu;
            // destroy previous open object
            if (isSharingMenuExist)
            {
                Debug.Log("ReplacePreviousSharing");
                ISharingMenu unShareMenu = sharingMenu.GetComponent<ISharingMenu>();
                if (null != unShareMenu)
                {
                    unShareMenu.ReplaceSharing();
                }
                else
                {
                    Debug.LogError("sharingMenu " + sharingMenu + " is not inplementing ISharingMenu");
                }
            }

            // Recorded even when no middle panel is active, which leaves the sharing menu null
            // with a non-empty key.
            sharingMenu = activeMiddlePanelSubMenu;
            sharingFilePathName = newFilePathName;
            return isSharingMenuExist;
        }

        void OnMenuUiRegisterTouchPadCmd(MenuUiRegisterTouchPadCmdEvent inData)
        {
            Debug.Log("[MainMenuController][OnMenuUiRegisterTouchPadCmd][Enter]");
            if (null == inData)
            {
                Debug.LogError("The data is null");
                return;
            }

            // A newer registration overwrites the current owner, with no IsAllowRegister check
            // here.
            registeredTouchPadCmdInstanceID = inData.GameObjectId;
            Debug.Log("[MainMenuController][OnMenuUiRegisterTouchPadCmd][Leave]");
        }

        /// <summary>
        /// Clears the owner back to 0 for any unregister event; the event's id is not compared.
        /// </summary>
        void OnMenuUiUnRegisterTouchPadCmd(MenuUiUnRegisterTouchPadCmdEvent inData)
        {
            Debug.Log("[MainMenuController][OnMenuUiRegisterTouchPadCmd][Enter]");
            if (null == inData)
            {
                Debug.LogError("The data is null");
                return;
            }

            registeredTouchPadCmdInstanceID = 0;
            Debug.Log("[MainMenuController][OnMenuUiRegisterTouchPadCmd][Leave]");
        }

        /// <summary>
        /// Allows registration when nobody owns the touch pad or the caller already does: with
        /// owner 42, id 42 returns true and id 7 returns false; with owner 0, every id returns
        /// true.
        /// </summary>
        public bool IsAllowRegister(int id)
        {
            Debug.Log("[MainMenuController][IsAllowRegister] id: " + id + " registeredTouchPadCmdInstanceID " + registeredTouchPadCmdInstanceID);
            if(registeredTouchPadCmdInstanceID != 0 && registeredTouchPadCmdInstanceID != id)
            {
                return false;
            }
            return true;
        } 
        #endregion
    }
}
