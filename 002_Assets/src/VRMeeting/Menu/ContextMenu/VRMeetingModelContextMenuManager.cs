/*
 * Keeps one context menu per model GameObject, keyed by the model's instance ID as a string, and
 * opens or closes menus in response to EventBus events. A toggle event closes the model's menu if
 * it is open. Otherwise it closes the menu opened last, picks one of two prefabs from the model's
 * ModelControl, places the new menu in front of the headset camera and registers it.
 * currentInstanceID tracks the menu opened last, and the transform-menu request uses it to reach
 * that menu's controller. Other code reaches the manager through the static Instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.ContextMenu;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Gizmo3D;

namespace VRMeeting.Menu.ContextMenu
{
    public class VRMeetingModelContextMenuManager : MonoBehaviour
    {
        
        /// <summary>
        /// Set in Awake and never cleared here, so Instance returns the manager that awoke most
        /// recently.
        /// </summary>
        private static VRMeetingModelContextMenuManager instance;
        public static VRMeetingModelContextMenuManager Instance
        {
            get { return instance; }
        }

        [SerializeField] private GameObject contextMenuDorroviaPrefab;
        [SerializeField] private GameObject contextMenuTalratixPrefab;

        /// <summary>
        /// Open menus keyed by the model's GetInstanceID() as a string, one entry per model; an
        /// entry is removed when its menu is closed.
        /// </summary>
        private Dictionary<string, ModelContextMenuController> controllerMap = new Dictionary<string, ModelContextMenuController>();

        /// <summary>
        /// Key of the menu opened last. CloseContextMenu clears it whichever menu it closes, and
        /// every app-state exit clears it too.
        /// </summary>
        private string currentInstanceID = string.Empty;
        
        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ToggleModelContextMenuEvent>(OnToggleContextMenu);
            EventBus.StartListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);
            EventBus.StartListeningEvent<ExitedAppStateEvent>(OnExitedAppState);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ToggleModelContextMenuEvent>(OnToggleContextMenu);
            EventBus.StopListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);
        }

        /// <summary>
        /// True only while the model's menu is registered; once CloseContextMenu has run this is
        /// false, even if the menu object has not been destroyed yet.
        /// </summary>
        public bool IsContextMenuOpened(GameObject model)
        {
            string instanceID = model.GetInstanceID().ToString();
            return controllerMap.ContainsKey(instanceID);
        }

        public bool IsAnyContextMenuOpened()
        {
            return controllerMap.Count > 0;
        }

        public int GetContextMenuCount()
        {
            return controllerMap.Count;
        }

        private void CloseContextMenu(string instanceID)
        {
            // The indexer throws KeyNotFoundException for an unregistered ID, so callers check
            // first. The model is read before removal so the closed event can carry it.
            ModelContextMenuController controller = controllerMap[instanceID];
            GameObject model = controller.Model;
            controllerMap.Remove(instanceID);

            // The menu object is destroyed only from Close's callback, after its entry has already
            // left the map.
            controller
                .Close(() => Destroy(controller.gameObject));
				
            currentInstanceID = string.Empty;

            EventBus.TriggerEvent(new ModelContextMenuClosedEvent(model));
        }

        private void OnToggleContextMenu(ToggleModelContextMenuEvent theEvent)
        {
            bool isAlreadyOpen = IsContextMenuOpened(theEvent.model);

            // Opening a menu for a different model first closes the menu tracked by
            // currentInstanceID. The extra checks skip this when nothing is tracked or the tracked
            // entry is already gone.
            if (!isAlreadyOpen && IsAnyContextMenuOpened() && !string.IsNullOrEmpty(currentInstanceID) && controllerMap.ContainsKey(currentInstanceID))
            {
                CloseContextMenu(currentInstanceID);
            }

            string instanceID = theEvent.model.GetInstanceID().ToString();

            // A second toggle on the same model closes its menu instead of opening another.
            if (isAlreadyOpen)
            {
                CloseContextMenu(instanceID);
                return;
            }

            ModelContextMenuController modelContextMenuController = null;
            ModelControl modelControl = theEvent.model.GetComponent<ModelControl>();
            // Starts as contextMenuDorroviaPrefab and switches only when the model's ModelControl
            // asks for the new menu.
            GameObject TalratixPrefab = contextMenuDorroviaPrefab;
            if (modelControl.UseTalratixNewContextMenu())
            {
                Debug.Log("[VRMeetingModelContextMenuManager][OnToggleContextMenu] use TalratixPrefab");
                TalratixPrefab = contextMenuTalratixPrefab;
            }
            GameObject menuObj = Instantiate(TalratixPrefab);
			// ContextMenu(Clone), Parent: null에 붙어있으므로 transform Parent는 항상 0,0,0이 됨.
			
            // Move context menu to model location
            Transform cam = VRSystem.instance.HmdManager.CameraEyeObj.transform;
            BoundingSphere modelBound = modelControl.GizmoBoundingSphere;
            // Distance is measured along the camera's forward axis only. With the sphere centre 3
            // ahead and radius 2.5, the menu goes 0.5 ahead. With the centre 1.5 ahead and radius
            // 2 the camera is inside, so 0.2. With the centre 5 ahead and radius 1, the default
            // 1.0 stays.
            Vector3 diffVec = modelBound.position - cam.position;
            diffVec = Vector3.Project(diffVec, cam.forward);
            float distance = diffVec.magnitude;
            float radius = modelBound.radius;
            float initialDist = 1.0f;
            if (distance < radius) initialDist = 0.2f;
            else if (distance - radius < 1f) initialDist = distance - radius;
            Vector3 initialOffset = Vector3.up * -0.25f; // move context menu down a little
            menuObj.transform.position = cam.position + cam.forward * initialDist + initialOffset;
            // The offset is added again to an already-lowered position. The look direction is
            // therefore cam.forward × 2 minus 0.25 up, which tilts the menu slightly downward.
            menuObj.transform.LookAt(menuObj.transform.position + cam.forward * 2f + initialOffset);

            modelContextMenuController = menuObj.GetComponent<ModelContextMenuController>();
            // The controller is registered only after initialize, and its ID becomes the current
            // one for later closes and transform requests.
            modelContextMenuController.initialize(theEvent.model);
			
            controllerMap.Add(instanceID, modelContextMenuController);
            currentInstanceID = instanceID;
            
            EventBus.TriggerEvent(new ModelContextMenuOpenedEvent(theEvent.model));
        }

        private void OnOpenModelTransformMenu(OpenModelTransformMenuEvent theEvent)
        {
            // The event is fired once, and again if the first fire closed an already-open menu, so
            // the model ends with a newly opened menu and currentInstanceID pointing at it.
            ToggleModelContextMenuEvent toggleModelContextMenuEvent = new ToggleModelContextMenuEvent(theEvent.model);

            EventBus.TriggerEvent(toggleModelContextMenuEvent);
            
            if (!IsContextMenuOpened(theEvent.model))
            {
                EventBus.TriggerEvent(toggleModelContextMenuEvent);
            }

            ModelContextMenuController modelContextMenuController;
            // Relies on the toggles above having set currentInstanceID; the indexer throws if that
            // key is absent.
            modelContextMenuController = controllerMap[currentInstanceID];
            if (modelContextMenuController == null)
            {
                Debug.LogError("[VRMeetingModelContextMenuManager][OnOpenModelTransformMenu] modelContextMenuController is null");
                return;
            }
            modelContextMenuController.SetTransformMenuActive(true);
        }
        
        private void OnExitedAppState(ExitedAppStateEvent theEvent)
        {
            // Any state exit clears the current ID. Only leaving the model-unloading state drops
            // every entry, and it does so without calling Close on their controllers.
            currentInstanceID = string.Empty;

            if ((int)AppState.VRMeetingUnloadingModel == theEvent.stateJustExited)
            {
                controllerMap.Clear();
            }
        }
    }
}
