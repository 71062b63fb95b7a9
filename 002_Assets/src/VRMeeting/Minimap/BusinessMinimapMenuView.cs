/*
 * Draws the minimap and passes its input on. Floor items and portal buttons are cloned from
 * templates and tracked in dictionaries so they can be destroyed or repositioned, and floor picks
 * go back to the controller. World positions map onto the floor image through MapPosition, using
 * the floor centre and extent the caller passes in, and the self indicator follows the player the
 * same way. A coroutine pans the map to centre the indicator and flags this with
 * IsMapAutoAdjusting. The grid view and the single-map view are exclusive, switched by
 * SetViewMode.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.Portal;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// The minimap's view: the room's name, the floor drop-down, the floor image (scaled and moved) with the self
    /// indicator and a button per portal, the grid view, and the room information panel a portal button opens.
    /// </summary>
    public class BusinessMinimapMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI roomNameText;
        [SerializeField] private GameObject searchBar;
        [SerializeField] private GameObject oneMapViewRoot;
        [SerializeField] private RectTransform map;
        [SerializeField] private RawImage mapImage;
        [SerializeField] private Transform selfIndicator;
        [SerializeField] private GameObject portalButtonTemplate;
        [SerializeField] private MinimapGridView gridView;
        [SerializeField] private MinimapRoomInfoPanel roomInfoPanel;
        [SerializeField] private TextMeshProUGUI floorDropDownLabel;
        [SerializeField] private GameObject floorDropDownItemTemplate;
        [SerializeField] private GameObject gridViewSelectedMark;
        [SerializeField] private GameObject oneMapViewSelectedMark;
        [SerializeField] private GameObject gridViewButtonHighlight;
        [SerializeField] private float autoAdjustSeconds = 0.5f;

        private readonly Dictionary<int, GameObject> floorDropDownItems = new Dictionary<int, GameObject>();
        /// <summary>
        /// Stores each portal button with the world position it stands for, so UpdatePortalPosition
        /// can re-place the buttons when the floor centre or extent changes.
        /// </summary>
        private readonly Dictionary<GameObject, Vector3> portalButtons = new Dictionary<GameObject, Vector3>();
        /// <summary>
        /// AddFloorDropDownItem sets this, and SelectOnFloorDropDownItem relies on it.
        /// </summary>
        private BusinessMinimapMenuController mapMenuController;
        /// <summary>
        /// Starts at 0, so picking floor 0 before any other floor updates the label but does not
        /// call the controller.
        /// </summary>
        private int selectedFloorIndex;
        private bool isMapAutoAdjusting;

        public bool IsMapAutoAdjusting
        {
            get { return isMapAutoAdjusting; }
        }

        public void BlockInteraction()
        {
            // The true argument includes buttons on inactive children.
            foreach (InteractButton button in GetComponentsInChildren<InteractButton>(true))
            {
                button.SetBtnEnable(false);
            }
        }

        public void ShowHideSearchBar(bool show)
        {
            searchBar.SetActive(show);
        }

        public void SetRoomName(string roomName)
        {
            roomNameText.text = roomName;
        }

        public void ClearAllDropDownOptions()
        {
            foreach (GameObject item in floorDropDownItems.Values)
            {
                Destroy(item);
            }
            floorDropDownItems.Clear();
        }

        public void AddFloorDropDownItem(string floorName, int floorIndex, int currentFloorIndex, BusinessMinimapMenuController mapMenuController)
        {
            this.mapMenuController = mapMenuController;
            // Each clone goes under the template's parent and is activated explicitly below.
            GameObject item = Instantiate(floorDropDownItemTemplate, floorDropDownItemTemplate.transform.parent);
            item.name = floorName;
            item.GetComponentInChildren<TMP_Text>(true).text = floorName;
            // The listener captures this item's floorIndex, so each item selects its own floor.
            item.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => SelectOnFloorDropDownItem(floorIndex));
            item.SetActive(true);
            // Items are keyed by floor index; the same index again replaces the entry.
            floorDropDownItems[floorIndex] = item;
            if (floorIndex == currentFloorIndex)
            {
                // The label shows the floor matching currentFloorIndex when the items are built.
                floorDropDownLabel.text = floorName;
            }
        }

        /// <summary>Selects the floor's item; a floor other than the selected one is shown (as the drop-down's value change does).</summary>
        public void SelectOnFloorDropDownItem(int floorIndex)
        {
            GameObject item;
            if (!floorDropDownItems.TryGetValue(floorIndex, out item))
            {
                return;
            }
            floorDropDownLabel.text = item.name;
            // Picking the floor already shown only refreshes the label.
            if (floorIndex != selectedFloorIndex)
            {
                selectedFloorIndex = floorIndex;
                mapMenuController.OnFloorButtonClicked(floorIndex);
            }
        }

        public void ShowGridView(AltatroDeeplinkPosterUiHelper[] portalList, MinimapFloorData mapFloorData, int floorIndex, BusinessMinimapMenuController mapMenuController)
        {
            // Grid mode is set before the grid is filled with that floor's items.
            SetViewMode(true);
            gridView.SetMapFloorData(mapFloorData);
            gridView.SetPortalList(portalList);
            gridView.SetMapMenuController(mapMenuController);
            gridView.CreateAllItems(floorIndex);
        }

        public void ShowOneMapView()
        {
            SetViewMode(false);
        }

        public void SwitchToGridToggle()
        {
            SetViewMode(true);
        }

        public void ShowTutorialHighlight(bool show)
        {
            gridViewButtonHighlight.SetActive(show);
        }

        public void SetMapImage(Texture2D floorImage)
        {
            mapImage.texture = floorImage;
        }

        public void SetMapScale(float scale)
        {
            map.localScale = new Vector3(scale, scale, 1f);
        }

        public void AddMapOffset(Vector2 offset)
        {
            // Offsets add to the current position.
            map.anchoredPosition += offset;
        }

        /// <summary>Moves the map until the self indicator is at its centre; the map takes no input meanwhile.</summary>
        public IEnumerator MoveSelfIndicatorToCenterCoroutine()
        {
            isMapAutoAdjusting = true;
            Vector2 start = map.anchoredPosition;
            // The map is panned by minus the indicator's local position times the map scale: an
            // indicator at (50, -20) on a map scaled 2 gives a target of (-100, 40).
            Vector2 target = new Vector2(-selfIndicator.localPosition.x * map.localScale.x, -selfIndicator.localPosition.y * map.localScale.y);
            // When autoAdjustSeconds is 0 or less, the loop never runs and the map jumps straight
            // to the target.
            for (float time = 0f; time < autoAdjustSeconds; time += Time.deltaTime)
            {
                // time / autoAdjustSeconds stays below 1 inside the loop; the exact target is set
                // after the loop ends.
                map.anchoredPosition = Vector2.LerpUnclamped(start, target, time / autoAdjustSeconds);
                yield return null;
            }
            map.anchoredPosition = target;
            isMapAutoAdjusting = false;
        }

        public void UpdateSelfIndicatorTransform(Transform playerTransform, float centerX, float centerZ, float lengthX, float lengthZ, bool show)
        {
            // Position and rotation are updated even when the indicator is hidden.
            selfIndicator.gameObject.SetActive(show);
            selfIndicator.localPosition = MapPosition(playerTransform.position, centerX, centerZ, lengthX, lengthZ);
            // The player's yaw becomes a negative z rotation, so turning right in the world turns
            // the indicator clockwise on the map.
            selfIndicator.localEulerAngles = new Vector3(0f, 0f, -playerTransform.eulerAngles.y);
        }

        public void CleanPortalButtons()
        {
            foreach (GameObject button in portalButtons.Keys)
            {
                Destroy(button);
            }
            portalButtons.Clear();
        }

        /// <summary>A button at the portal's place on the map; it opens the room information panel of the portal's room versions.</summary>
        public void CreatePortalButton(Vector3 portalPosition, float centerX, float centerZ, float lengthX, float lengthZ, string roomName, List<AltatroSuperAppPortalModel> portalVersionDataList, BusinessMinimapMenuController mapMenuController)
        {
            GameObject button = Instantiate(portalButtonTemplate, portalButtonTemplate.transform.parent);
            button.name = roomName;
            button.GetComponentInChildren<TMP_Text>(true).text = roomName;
            button.transform.localPosition = MapPosition(portalPosition, centerX, centerZ, lengthX, lengthZ);
            button.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() =>
            {
                roomInfoPanel.gameObject.SetActive(false);
                // Turning the panel off before on gives its components OnDisable and OnEnable even
                // when it is already open, before the new room's data is set.
                roomInfoPanel.gameObject.SetActive(true);
                roomInfoPanel.SetRoomInformation(roomName, portalVersionDataList, mapMenuController);
                roomInfoPanel.SetPreviewImage();
            });
            button.SetActive(true);
            // The world position is stored rather than the map position, so UpdatePortalPosition
            // can map it again.
            portalButtons[button] = portalPosition;
        }

        public void UpdatePortalPosition(float centerX, float centerZ, float lengthX, float lengthZ)
        {
            foreach (KeyValuePair<GameObject, Vector3> button in portalButtons)
            {
                button.Key.transform.localPosition = MapPosition(button.Value, centerX, centerZ, lengthX, lengthZ);
            }
        }

        private void SetViewMode(bool grid)
        {
            oneMapViewRoot.SetActive(!grid);
            gridView.gameObject.SetActive(grid);
            gridViewSelectedMark.SetActive(grid);
            oneMapViewSelectedMark.SetActive(!grid);
        }

        private Vector3 MapPosition(Vector3 worldPosition, float centerX, float centerZ, float lengthX, float lengthZ)
        {
            // World x and z become map x and y as a fraction of the floor's extent times the image
            // size. For example, x 15 with centre 10, length 20 and a map 400 wide gives
            // (15-10)/20*400 = 100. The floor centre lands on the map's local origin.
            return new Vector3((worldPosition.x - centerX) / lengthX * map.sizeDelta.x, (worldPosition.z - centerZ) / lengthZ * map.sizeDelta.y, 0f);
        }
    }
}
