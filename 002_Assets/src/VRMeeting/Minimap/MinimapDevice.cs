/*
 * Opens and closes the minimap menu for the tablet's minimap button and for the open and close
 * events. Opening first asks the business manager for the organisation's meetings. Once they
 * arrive, it rebuilds the menu: it replaces any existing one and maps each room token of every
 * portal in the scene to the floor whose height range holds that portal. It then places a new menu
 * in front of the player, hands it the floors, floor images and portals, and calls Initialize
 * last. Closing destroys the menu and clears the reference, and the button checks that reference
 * to choose between opening and closing.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.Portal;
using VRMeeting.Events.Minimap;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// The room's minimap: the tablet's minimap button opens and closes it. Opening fetches the organisation's rooms,
    /// finds the room's portals and the floor each stands on, and hands floors, floor images and portals to the menu.
    /// </summary>
    public class MinimapDevice : MonoBehaviour
    {
        /// <summary>
        /// Compared with the pressed button's id, and presses of every other button are ignored.
        /// </summary>
        public const string MinimapButtonId = "Minimap";

        /// <summary>The floor name of each portal's room token.</summary>
        public static readonly Dictionary<string, string> PortalToFloorDict = new Dictionary<string, string>();

        [SerializeField] private GameObject minimapMenuPrefab;
        [SerializeField] private MinimapFloorData floorData;
        [SerializeField] private List<Texture2D> floorMaps = new List<Texture2D>();
        /// <summary>
        /// Distance from the player at which MoveInFrontOfPlayer places a newly opened menu.
        /// </summary>
        [SerializeField] private float menuDistance = 1.2f;

        /// <summary>
        /// Null while the minimap is closed. The button handler treats any non-null value as open.
        /// </summary>
        private BusinessMinimapMenuController minimapMenu;

        /// <summary>
        /// Listens only while enabled. OnDisable removes the same three handlers.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
            EventBus.StartListeningEvent<OpenMinimapEvent>(OnOpenMinimap);
            EventBus.StartListeningEvent<CloseMinimapEvent>(OnCloseMinimap);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
            EventBus.StopListeningEvent<OpenMinimapEvent>(OnOpenMinimap);
            EventBus.StopListeningEvent<CloseMinimapEvent>(OnCloseMinimap);
        }

        private void OnGeneiButtonPress(GeneiButtonPressEvent theEvent)
        {
            // Any other button id returns at once without opening or closing anything.
            if (theEvent.buttonId != MinimapButtonId)
            {
                return;
            }
            // The button goes through the events instead of opening directly, so button presses
            // and other callers take the same path.
            if (minimapMenu == null)
            {
                EventBus.TriggerEvent(new OpenMinimapEvent());
            }
            else
            {
                EventBus.TriggerEvent(new CloseMinimapEvent());
            }
        }

        private void OnOpenMinimap(OpenMinimapEvent theEvent)
        {
            Debug.Log("[MinimapDevice][OnOpenMinimap] disable interaction: " + theEvent.disableInteraction);
            // The menu is built only after the meetings are retrieved. On failure the error is
            // logged and no menu opens.
            ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.RetrieveOrgMeetings(() => OpenMinimap(theEvent.disableInteraction),
                (string error) => Debug.LogError("[MinimapDevice][OnOpenMinimap] " + error));
        }

        private void OpenMinimap(bool disableInteraction)
        {
            // Opening again replaces the current menu instead of stacking a second one.
            if (minimapMenu != null)
            {
                Destroy(minimapMenu.gameObject);
            }
            AltatroDeeplinkPosterUiHelper[] portals = FindObjectsOfType<AltatroDeeplinkPosterUiHelper>();
            // The dictionary is static and shared, so it is rebuilt from scratch on each open. A
            // portal that stands on no floor leaves its tokens absent.
            PortalToFloorDict.Clear();
            foreach (AltatroDeeplinkPosterUiHelper portal in portals)
            {
                foreach (MinimapFloorData.FloorData floor in floorData.Floors)
                {
                    float y = portal.transform.position.y;
                    // MinY is inclusive and MaxY exclusive. With floors of 0–3 and 3–6, a portal
                    // at y = 3 counts for the second floor only. If ranges overlap, the later
                    // floor in the array overwrites the token.
                    if (y >= floor.MinY && y < floor.MaxY)
                    {
                        // Every version listed on the portal's normal button maps its room token
                        // to this floor.
                        portal.NormalBtn.Data.ForEach(version => PortalToFloorDict[version.RoomToken] = floor.FloorName);
                    }
                }
            }

            minimapMenu = Instantiate(minimapMenuPrefab, transform).GetComponent<BusinessMinimapMenuController>();
            MenuUtil.MoveInFrontOfPlayer(minimapMenu.transform, menuDistance);
            minimapMenu.SetMapFloorData(floorData);
            minimapMenu.SetMaps(floorMaps);
            minimapMenu.SetPortals(portals);
            // Called after all the setters, so Initialize sees the floors, images and portals.
            minimapMenu.Initialize();
            if (disableInteraction)
            {
                // Blocking comes after Initialize, on the finished menu.
                minimapMenu.BlockInteraction();
            }
        }

        private void OnCloseMinimap(CloseMinimapEvent theEvent)
        {
            Debug.Log("[MinimapDevice][OnCloseMinimap]");
            if (minimapMenu != null)
            {
                Destroy(minimapMenu.gameObject);
                // Cleared so the next button press opens a fresh menu instead of closing again.
                minimapMenu = null;
            }
        }
    }
}
