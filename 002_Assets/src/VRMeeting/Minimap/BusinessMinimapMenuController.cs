/*
 * Drives the floor minimap view. Initialize must run after SetMenuView, SetMapFloorData, SetMaps
 * and SetPortals have supplied the view, the floor bands, the per-floor textures and the portals.
 * It picks the floor from the headset height, shows that floor's texture, the room name and the
 * floor drop-down, and starts a coroutine that adds a button for each portal on that floor once
 * the portal's data has loaded. Every frame, Update moves the self indicator and the portal icons
 * using the shared XZ bounds. Drag, zoom, floor and view buttons then change the view, and most of
 * them do nothing while the view is auto-adjusting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.UI;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Altatro.TALRATIX.Storage;
using VRMeeting.Utils;
using VRMeeting.Events.Minimap;
using VRMeeting.XDim.RecordSystem;
using VRMeeting.Recorder;
using VRMeeting.Tutorial.Event;

namespace VRMeeting.Minimap
{
  // Controller class of the floor mini map system, handles updating the icons
  public class BusinessMinimapMenuController : MenuController
  {
    /// <summary>
    /// Set by SetMenuView through an `as` cast, so it is null if the view is another type; almost
    /// every method dereferences it without a check.
    /// </summary>
    BusinessMinimapMenuView mapView;

    /// <summary>
    /// Holds each floor's height band and the XZ bounds shared by all floors. A position is on a
    /// floor when MinY &lt;= y &lt; MaxY.
    /// </summary>
    MinimapFloorData mapFloorData;

    AltatroDeeplinkPosterUiHelper[] portalList;

    /// <summary>
    /// Holds one texture per floor, indexed like mapFloorData.Floors. ShowFloor skips any index
    /// outside this list.
    /// </summary>
    List<Texture2D> mapList =null;

    /// <summary>
    /// The "All" drop-down item is added with value -1. UpdateIcons returns early on -1,
    /// ShowPortalsCoroutine exits on it, and OnOneMapViewButtonClicked turns it back into 0.
    /// </summary>
    int currentShowFloorIndex = 0;

    /// <summary>
    /// Kept so that a new floor selection can stop the previous portal coroutine before starting
    /// another; otherwise two coroutines would clean and add buttons at the same time.
    /// </summary>
    IEnumerator showPortalsCoroutine;

    /// <summary>
    /// mapScaleIndex 1 starts at scale 1.0. The zoom buttons clamp the index to 0..5.
    /// </summary>
    float[] mapScales = new float[] {0.5f, 1.0f, 1.5f, 2.0f, 2.5f, 3.0f};
    int mapScaleIndex = 1;

    /// <summary>
    /// Written only in the async success callback of CheckMeCurrentContainerSpaceMember. It is
    /// false until that callback runs. For non-container rooms and on request errors it keeps
    /// whatever value it already had.
    /// </summary>
    bool isMeCurrentContainerSpaceMember = false;

    public bool IsMeCurrentContainerSpaceMember => isMeCurrentContainerSpaceMember;
    
    /// <summary>
    /// OnDisable undoes exactly these subscriptions, so the tutorial handlers are live only while
    /// the menu is enabled.
    /// </summary>
    void OnEnable()
    {
      EventBus.TriggerEvent(new MenuFocusEvent("Minimap"));
      EventBus.StartListeningEvent<ShowMiniMapGridBtnTutorialLightEvent>(OnShowMiniMapGridBtnTutorialLightEvent);
      EventBus.StartListeningEvent<ShowGridViewMapTutorialEvent>(OnShowGridViewMapTutorialEvent);
    }

    void OnDisable()
    {
      EventBus.TriggerEvent(new MenuLeaveFocusEvent("Minimap"));
      EventBus.StopListeningEvent<ShowMiniMapGridBtnTutorialLightEvent>(OnShowMiniMapGridBtnTutorialLightEvent);
      EventBus.StopListeningEvent<ShowGridViewMapTutorialEvent>(OnShowGridViewMapTutorialEvent);
    }

    /// <summary>
    /// Runs every frame, so mapFloorData and mapView must be set before the component is enabled.
    /// </summary>
    void Update()
    {
      UpdateIcons(currentShowFloorIndex);
    }

    #region Operations

    protected override void SetMenuView(MenuView view)
    {
      mapView = view as BusinessMinimapMenuView;
    }

    protected override void CreateMenuModel()
    {
    }

    public void BlockInteraction()
    {
      mapView.BlockInteraction();
    }

    public void SetMapFloorData(MinimapFloorData mapFloorData)
    {
      this.mapFloorData = mapFloorData;
    }

    public void SetMaps(List<Texture2D> mapList)
    {
      this.mapList = mapList;
    }

    public void SetPortals(AltatroDeeplinkPosterUiHelper[] portalList)
    {
      this.portalList = portalList;
    }

    /// <summary>
    /// Must run after the setters. It stops any running portal coroutine before starting one for
    /// the detected floor.
    /// </summary>
    public void Initialize()
    {
      mapView.ShowHideSearchBar(false);

      CheckMeCurrentContainerSpaceMember();

      currentShowFloorIndex = GetTheFloorWhereIAmAt();
      ShowFloor(currentShowFloorIndex);
      SetCurrentRoomName();
      InitializeFloorDropDown(false);

      if(showPortalsCoroutine != null)
      {
        StopCoroutine(showPortalsCoroutine);
      }
      showPortalsCoroutine = ShowPortalsCoroutine(currentShowFloorIndex);
      StartCoroutine(showPortalsCoroutine);

    }

    #region Tools

    /// <summary>
    /// Returns the first floor whose band holds the head height. For example, with bands [0,5) and
    /// [5,10), a head at y=7 gives 1. When no band matches it falls back to 0.
    /// </summary>
    int GetTheFloorWhereIAmAt()
    {
      Transform playerTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
      int playerResideFloorIndex = 0;
      for (int i = 0; i < mapFloorData.Floors.Length; i ++)
      {
        if (playerTransform.position.y < mapFloorData.Floors[i].MaxY && playerTransform.position.y >= mapFloorData.Floors[i].MinY)
        {
          playerResideFloorIndex = i;
          break;
        }
      }
      return playerResideFloorIndex;
    }

    /// <summary>
    /// Only container rooms are checked. The user's buildings are requested, and membership means
    /// some building_id equals the current room token.
    /// </summary>
    void CheckMeCurrentContainerSpaceMember()
    {
      string                     currentRoomToken    = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
      VRMeetingAltatroForBusinessManager talratixManager  = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance;
      string                     currentRoomType     = talratixManager.GetOrgMeetingType(currentRoomToken);

      Debug.Log($"[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room type: {currentRoomType}, current room token: {currentRoomToken}");
      if(currentRoomType != talratixManager.ORG_MEETING_CONTAINER)
      {
        Debug.Log($"[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room is not container, early return.");
        return;
      }

      string       currentUserId            = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
      VRMeetingVFBOMCManager omcManager     = ManagerComponent<VRMeeting.Altatro.TALRATIX.OMC.VRMeetingVFBOMCManager>.Instance;
      omcManager.GetUserBuildings(
           currentUserId
        , (TalratixUserBuildingInfos inData) => 
        {
          bool myselfIsContainerSpaceMember = false;

          foreach(TalratixUserBuildingInfo talratixUserBuildingInfo in inData.buildings)
          {
            if(talratixUserBuildingInfo.building_id == currentRoomToken)
            {
              myselfIsContainerSpaceMember = true;
              break;
            }
          }

          Debug.Log($"[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember][Succeed] Is Me Container Space Member: {myselfIsContainerSpaceMember.ToString()}");
          isMeCurrentContainerSpaceMember = myselfIsContainerSpaceMember;
        }
        , (ErrorResponse inErr) =>
        {
          Debug.LogError($"[BusinessMinimapMenuController::CheckMeContainerSpaceMember][Failed] Error: {inErr.Msg}");
        }
        );
    }

    /// <summary>
    /// Clears the drop-down and rebuilds it, marking currentShowFloorIndex as selected. The "All"
    /// item (-1) is added only for the grid view.
    /// </summary>
    void InitializeFloorDropDown(bool createShowAllOption = false)
    {
      mapView.ClearAllDropDownOptions();

      if(createShowAllOption)
      {
        mapView.AddFloorDropDownItem("All", -1, currentShowFloorIndex, this);
      }

      for(int i = 0; i < mapFloorData.Floors.Length; i ++)
      {
        mapView.AddFloorDropDownItem(mapFloorData.Floors[i].FloorName, i, currentShowFloorIndex, this); 
      }

      mapView.SelectOnFloorDropDownItem(currentShowFloorIndex);
    }

    /// <summary>
    /// When no org meeting data is found for the room token, the view's room name is left
    /// unchanged.
    /// </summary>
    void SetCurrentRoomName()
    {
      string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
      OrgMeetingAndTypeModel currentOrgMeetingData = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
      if(currentOrgMeetingData != null)
      {
        mapView.SetRoomName(currentOrgMeetingData.name);
      }
    }

    #endregion

    #endregion

    #region Input Event Handlers

    /// <summary>
    /// Records the hit point in this transform's local space as the drag origin. startDrag is set
    /// before the raycast check, so a start with no hit keeps the earlier origin (zero after a
    /// stop).
    /// </summary>
    public void OnStartDragMap(Hand handId, InputInfo inputInfo)
    {
      Debug.Log("[BusinessMinimapMenuController::OnStartDragMap]");

      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }

      startDrag = true;

      ControllerInfo ctrlInfo = (handId == Hand.Left) ? inputInfo.LeftControl : inputInfo.RightControl;
    
      if(ctrlInfo.raycastHit == null)
      {
        return;
      }

      Vector3       handHitPosition          = ctrlInfo.raycastHit.Value.point;
      Vector3       handHitLocalPosition     = transform.InverseTransformPoint(handHitPosition);

      prevDragMapLocalPosition               = handHitLocalPosition;

    }

    /// <summary>
    /// Ignored until OnStartDragMap has set startDrag, and also while the view auto-adjusts.
    /// </summary>
    public void OnDragMap(Hand handId, InputInfo inputInfo)
    {
      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }

      if(!startDrag)
      {
        return;
      }

      ControllerInfo ctrlInfo = (handId == Hand.Left) ? inputInfo.LeftControl : inputInfo.RightControl;
      if(ctrlInfo.raycastHit == null)
      {
        return;
      }

      Vector3   handHitPosition           = ctrlInfo.raycastHit.Value.point;
      Vector3   handHitLocalPosition      = transform.InverseTransformPoint(handHitPosition);


      // Converts the local-space hit delta into a map offset. For example, a move of 0.002 local
      // units in x gives an offset of 2.
      const float minimapScale    = 1000;
      float xDiff                 = (handHitLocalPosition.x - prevDragMapLocalPosition.x) * minimapScale;
      float yDiff                 = (handHitLocalPosition.y - prevDragMapLocalPosition.y) * minimapScale;

      mapView.AddMapOffset(new Vector2(xDiff, yDiff));

      // Advancing the origin each call makes every offset incremental; without it, offsets would
      // accumulate from the drag start.
      prevDragMapLocalPosition    = handHitLocalPosition;


    }

    /// <summary>
    /// Resets the drag state so the next OnDragMap is ignored until a new start.
    /// </summary>
    public void OnStopDragMap(Hand handId)
    {
      Debug.Log("[BusinessMinimapMenuController::OnStopDragMap]");

      if(!startDrag)
      {
        return;
      }

      startDrag = false;
      prevDragMapLocalPosition  = Vector3.zero;
    }

    bool startDrag = false;

    Vector3 prevDragMapLocalPosition  = Vector3.zero;

    #endregion

    #region Button Event Handlers

    /// <summary>
    /// Rebuilds the drop-down with the "All" option and hands every portal plus the floor data to
    /// the grid view.
    /// </summary>
    public void OnGridViewButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnGridViewButtonClicked]");
      InitializeFloorDropDown(true);
      mapView.ShowGridView(portalList, mapFloorData, currentShowFloorIndex,this);
    }

    /// <summary>
    /// The single-map view cannot show "All", so -1 becomes floor 0. The texture is not reloaded
    /// here.
    /// </summary>
    public void OnOneMapViewButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnOneMapViewButtonClicked]");
      if(currentShowFloorIndex == -1)
      {
        currentShowFloorIndex = 0;
      }
      InitializeFloorDropDown(false);
      mapView.ShowOneMapView();
    }

    /// <summary>
    /// Accepts -1 from the "All" item: ShowFloor skips it, the coroutine exits at once, and
    /// UpdateIcons returns early.
    /// </summary>
    public void OnFloorButtonClicked(int floorIndex)
    {
      Debug.Log("[BusinessMinimapMenuController::OnFloorButtonClicked] FloorIndex: " + floorIndex);

      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }

      currentShowFloorIndex = floorIndex;
      ShowFloor(currentShowFloorIndex);

      if(showPortalsCoroutine != null)
      {
        StopCoroutine(showPortalsCoroutine);
      }
      showPortalsCoroutine = ShowPortalsCoroutine(currentShowFloorIndex);
      StartCoroutine(showPortalsCoroutine);
      // Broadcasts the chosen floor index to other listeners after the view is updated.
      EventBus.TriggerEvent(new FloorDropDownSelectedEvent(floorIndex));
    }
    public void OnLocateSelfButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnLocateSelfButtonClicked]");

      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }
      //Get player transform
      Transform playerTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

      //Determine which floor the player resides
      int playerResideFloorIndex = -1;
      // Unlike GetTheFloorWhereIAmAt, this leaves -1 when the head is in no band, and that -1 is
      // passed to the drop-down.
      for(int i = 0; i < mapFloorData.Floors.Length; i ++)
      {
        if(playerTransform.position.y < mapFloorData.Floors[i].MaxY && playerTransform.position.y >= mapFloorData.Floors[i].MinY)
        {
          playerResideFloorIndex = i;
          break;
        }
      }
      mapView.SelectOnFloorDropDownItem(playerResideFloorIndex);

      StartCoroutine(mapView.MoveSelfIndicatorToCenterCoroutine());
    }
    public void OnZoomInButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnZoomInButtonClicked]");
      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }
      // Clamped at the last entry. For example, index 5 stays 5, giving scale 3.0.
      mapScaleIndex = Mathf.Min(mapScaleIndex + 1, mapScales.Length - 1);
      mapView.SetMapScale(mapScales[mapScaleIndex]);
    }
    public void OnZoomOutButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnZoomOutButtonClicked]");
      if(mapView.IsMapAutoAdjusting)
      {
        return;
      }
      mapScaleIndex = Mathf.Max(mapScaleIndex - 1, 0);
      mapView.SetMapScale(mapScales[mapScaleIndex]);
    }
    public void OnCloseButtonClicked()
    {
      Debug.Log("[BusinessMinimapMenuController::OnCloseButtonClicked]");
      EventBus.TriggerEvent(new CloseMinimapEvent());
    }

    #endregion


    /// <summary>
    /// Leaves the current image in place when the index is -1 or past the texture list.
    /// </summary>
    void ShowFloor(int floorIndex)
    {
      Debug.Log($"[BusinessMinimapMenuController::ShowFloor] FloorIndex: {floorIndex}");

      if(floorIndex >= 0 && floorIndex < mapList.Count)
      {
        mapView.SetMapImage(mapList[floorIndex]);
      }

    }

    /// <summary>
    /// Handles portals one at a time. It waits until a portal's NormalBtn data is non-empty, then
    /// one more frame, and only then tests the portal's height against the floor band. A portal
    /// whose data never arrives holds back all later portals.
    /// </summary>
    IEnumerator ShowPortalsCoroutine(int floorIndex)
    {
      if(portalList == null)
      {
        yield break;
      }

      if(floorIndex < 0 || floorIndex >= mapFloorData.Floors.Length)
      {
        yield break;
      }

      // Gives the center and size of the shared XZ bounds for mapping world positions onto the
      // map. For example, MinX -10 and MaxX 30 give centerX 10 and lengthX 40.
      float     centerX  =  (mapFloorData.MinX + mapFloorData.MaxX) * 0.5f;
      float     centerZ  =  (mapFloorData.MinZ + mapFloorData.MaxZ) * 0.5f;
      float     lengthX  =  Mathf.Abs(mapFloorData.MaxX - mapFloorData.MinX);
      float     lengthZ  =  Mathf.Abs(mapFloorData.MaxZ - mapFloorData.MinZ);

      // Removes the previous floor's buttons before any new ones are added.
      mapView.CleanPortalButtons();

      for(int i = 0; i < portalList.Length; i ++)
      {
        while(portalList[i].NormalBtn.Data.Count == 0)
        {
          yield return null;
        }
        yield return null;

        if(portalList[i].transform.position.y < mapFloorData.Floors[floorIndex].MaxY && 
          portalList[i].transform.position.y >= mapFloorData.Floors[floorIndex].MinY)
        {
          AltatroSuperAppPortalModel tempFirstData = null;
          if(portalList[i].NormalBtn.Data.Count > 0)
          {
            tempFirstData = portalList[i].NormalBtn.Data[0];
          }
          if(tempFirstData != null)
          {

            // The button label comes from the org meeting found by the first data entry's room
            // token; portals with no matching meeting are skipped.
            if(!string.IsNullOrEmpty(portalList[i].NormalBtn.Data[0].RoomToken))
            {
              OrgMeetingAndTypeModel orgMeeting = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(tempFirstData.RoomToken);
              if(orgMeeting != null)
              {
                mapView.CreatePortalButton(portalList[i].transform.position, centerX, centerZ, lengthX, lengthZ, orgMeeting.name, portalList[i].NormalBtn.Data, this);
              }
            }
            else
            {
              Debug.LogError($"[BusinessMinimapMenuController::ShowPortals] Room token is null or empty at floorIndex: {floorIndex}, portal index: {i}");
            }
          }
          else
          {
            Debug.LogError($"[BusinessMinimapMenuController::ShowPortals] No tempFirstData, i : {i}");
          }
        }
      }
    }

    /// <summary>
    /// The self indicator is shown only when the head height lies in the shown floor's band. Portal
    /// icons are repositioned every frame regardless.
    /// </summary>
    void UpdateIcons(int floorIndex)
    {
      if(floorIndex == -1)
      {
        return;
      }
      //Determine if we should show self indicator

      Transform playerTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

      //Get player transform

      //Determine which floor the player resides
      bool shouldShowIndicator = false;
      if(playerTransform.position.y < mapFloorData.Floors[floorIndex].MaxY && playerTransform.position.y >= mapFloorData.Floors[floorIndex].MinY)
      {
        shouldShowIndicator = true;
      }
      else
      {
        shouldShowIndicator = false;
      }

      float     centerX  =  (mapFloorData.MinX + mapFloorData.MaxX) * 0.5f;
      float     centerZ  =  (mapFloorData.MinZ + mapFloorData.MaxZ) * 0.5f;
      float     lengthX  =  Mathf.Abs(mapFloorData.MaxX - mapFloorData.MinX);
      float     lengthZ  =  Mathf.Abs(mapFloorData.MaxZ - mapFloorData.MinZ);

      mapView.UpdateSelfIndicatorTransform(playerTransform, centerX, centerZ, lengthX, lengthZ, shouldShowIndicator);
      mapView.UpdatePortalPosition(centerX, centerZ, lengthX, lengthZ);

    }
    /// <summary>
    /// Toggles the tutorial highlight on the grid button.
    /// </summary>
    private void OnShowMiniMapGridBtnTutorialLightEvent(ShowMiniMapGridBtnTutorialLightEvent evt)
    {
      mapView.ShowTutorialHighlight(evt.isEnable);
    }
    /// <summary>
    /// Opens the grid view exactly as a click would, then switches the view's toggle to match.
    /// </summary>
    private void OnShowGridViewMapTutorialEvent(ShowGridViewMapTutorialEvent evt)
    {
      OnGridViewButtonClicked();
      mapView.SwitchToGridToggle();
    }
  }
}
