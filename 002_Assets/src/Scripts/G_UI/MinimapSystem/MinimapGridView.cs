/*
 * Builds the minimap's grid of room entries, grouped by room type, for either one floor or all
 * floors. SetMapFloorData, SetPortalList and SetMapMenuController supply the floor list, the
 * portals whose rooms are listed and the controller given to each item, and must be set before a
 * rebuild. CreateAllItems runs a coroutine that destroys the previous grid, waits for each
 * portal's room entries to load, creates one item per matching room under a temporary root, and
 * then moves the items under a title and group per type. Container rooms use the open-space
 * templates; persistent and dynamic rooms share the regular ones.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Minimap
{
    public class MinimapGridView : MonoBehaviour
    {
        /// <summary>
        /// Scene templates cloned for titles, items and groups. Each clone is placed under its
        /// template's parent and copies the template's local position, rotation and scale, so the
        /// templates decide where new objects appear.
        /// </summary>
        [SerializeField] private GameObject gridViewRootObj;
        [SerializeField] private GameObject gridTitleTemplateObj;
        [SerializeField] private GameObject gridItemTemplateObj;
        [SerializeField] private GameObject openSpaceGridItemTemplateObj;
        [SerializeField] private GameObject gridGroupTemplateObj;
        [SerializeField] private GameObject openSpaceGridGroupTemplateObj;

        /// <summary>
        /// Not used by the view itself; it is only handed to every created item.
        /// </summary>
        BusinessMinimapMenuController mapMenuController;

        MinimapFloorData mapFloorData;
        Altatro.Portal.AltatroDeeplinkPosterUiHelper[] portalList;

        /// <summary>
        /// Every item made by CreateGridItem or CreateOpenSpaceGridItem is added here as soon as it
        /// is created. This lets the next rebuild destroy the items of a run that was stopped
        /// partway.
        /// </summary>
        private List<GameObject> currentGridItemObjList = new List<GameObject>();
        /// <summary>
        /// These lists hold the items of the current run for each room type. They are filled during
        /// the portal loop and then read to fill each group.
        /// </summary>
        private List<GameObject> openSpaceGridItemList = new List<GameObject>();
        private List<GameObject> persistentSpaceGridItemList = new List<GameObject>();
        private List<GameObject> dynamicSpaceGridItemList = new List<GameObject>();

        string currentFloorName;

        /// <summary>
        /// Handle of the running rebuild, kept so a new request can stop it before another one
        /// starts.
        /// </summary>
        IEnumerator createAllItemsCoroutine;

        /// <summary>
        /// Group and title objects from the last finished rebuild, destroyed when the next rebuild
        /// starts. A type that had no rooms keeps pointing at an already destroyed object, and
        /// Unity's overloaded null check treats that object as absent.
        /// </summary>
        GameObject openSpaceGridGroupObject;
        GameObject persistentSpaceGridGroupObject;
        GameObject dynamicSpaceGridGroupObject;
        GameObject openSpaceGridTitleObject;
        GameObject persistentSpaceGridTitleObject;
        GameObject dynamicSpaceGridTitleObject;

        /// <summary>
        /// Temporary parent for items while the portal loop runs. It is created once, next to the
        /// group template, and reused by every rebuild.
        /// </summary>
        GameObject tempGridItemRootObject;

        /// <summary>
        /// Floor dropdown events trigger a rebuild only while this component is enabled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.Minimap.FloorDropDownSelectedEvent>(OnFloorChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.Minimap.FloorDropDownSelectedEvent>(OnFloorChanged);
        }

        private void OnFloorChanged(VRMeeting.Events.Minimap.FloorDropDownSelectedEvent theEvent)
        {
            Debug.Log("[MinimapGridView::OnFloorChanged]");
            CreateAllItems(theEvent.FloorIndex);
        }

        public void SetMapFloorData(MinimapFloorData mapFloorData)
        {
            this.mapFloorData = mapFloorData;
        }

        public void SetPortalList(Altatro.Portal.AltatroDeeplinkPosterUiHelper[] portalList)
        {
            this.portalList = portalList;
        }

        public void SetMapMenuController(BusinessMinimapMenuController mapMenuController)
        {
            this.mapMenuController = mapMenuController;
        }

        /// <summary>
        /// Restarts the rebuild. A value of -1 lists rooms on every floor. Any other value indexes
        /// mapFloorData.Floors, and that floor's FloorName is compared with the floor recorded for
        /// each room.
        /// </summary>
        public void CreateAllItems(int currentShowFloorIndex)
        {
            if (createAllItemsCoroutine != null)
                StopCoroutine(createAllItemsCoroutine);

            createAllItemsCoroutine = CreateAllItemsCoroutine(currentShowFloorIndex);
            StartCoroutine(createAllItemsCoroutine);
        }

        IEnumerator CreateAllItemsCoroutine(int currentShowFloorIndex)
        {
            Debug.Log("[MiniimapGridView::CreateAllItemsCoroutine]");

            // Clear all item game objects
            foreach (GameObject obj in currentGridItemObjList)
            {
                // Destroy only takes effect at the end of the frame, so the old and new objects
                // can exist together for a moment.
                if (obj != null)
                    Destroy(obj);
            }
            currentGridItemObjList.Clear();

            // Delete grid groups and title
            if (openSpaceGridGroupObject != null)
                Destroy(openSpaceGridGroupObject);
            if (persistentSpaceGridGroupObject != null)
                Destroy(persistentSpaceGridGroupObject);
            if (dynamicSpaceGridGroupObject != null)
                Destroy(dynamicSpaceGridGroupObject);

            if (openSpaceGridTitleObject != null)
                Destroy(openSpaceGridTitleObject);
            if (persistentSpaceGridTitleObject != null)
                Destroy(persistentSpaceGridTitleObject);
            if (dynamicSpaceGridTitleObject != null)
                Destroy(dynamicSpaceGridTitleObject);

            // Clear all items in lists
            openSpaceGridItemList.Clear();
            persistentSpaceGridItemList.Clear();
            dynamicSpaceGridItemList.Clear();

            // Create a temp root object to hold all item objects
            if (tempGridItemRootObject == null)
            {
                // Created only when missing; later rebuilds reuse the same root.
                tempGridItemRootObject = new GameObject("TempGridItemRoot");
                tempGridItemRootObject.transform.SetParent(gridGroupTemplateObj.transform.parent);
            }

            // "All" is just a label. The filter below skips floor matching when the index is -1,
            // so this value never has to match a real floor name.
            currentFloorName = currentShowFloorIndex == -1 ? "All" : mapFloorData.Floors[currentShowFloorIndex].FloorName;
            for (int i = 0; i < portalList.Length; i++)
            {
                // Waits one frame at a time until this portal's entry list has content, then waits
                // one more frame. A portal whose list stays empty stalls the whole rebuild until
                // the next CreateAllItems call stops it.
                while (portalList[i].NormalBtn.Data.Count == 0)
                {
                    yield return null;
                }
                yield return null;

                List<Altatro.Portal.AltatroSuperAppPortalModel> portalVersionDataList = new List<Altatro.Portal.AltatroSuperAppPortalModel>();
                foreach(var portalVersionData in portalList[i].NormalBtn.Data)
                {
                    // Entries without a room token are dropped, because the token is the key for
                    // the meeting data, floor and type lookups below.
                    if (string.IsNullOrEmpty(portalVersionData.RoomToken))
                        continue;
                    portalVersionDataList.Add(portalVersionData);
                }

                // Sort portalVersionInfo based on room creation time
                List<VRMeeting.Data.OrgMeetingAndTypeModel> sortedPortalVersionMeetingDataList = portalVersionDataList.Select(portalVersionData =>
                {
                    // Each token is mapped to its meeting record, and the records are then ordered
                    // by versionInfo.
                    return CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(portalVersionData.RoomToken);
                }).OrderBy(data => data.versionInfo).ToList();

                // Reorders the entries to match the sorted records, pairing them by roomToken.
                // OrderBy is stable, so entries with equal keys keep their earlier order. Example:
                // entries [A, B] whose records sort as B then A become [B, A].
                portalVersionDataList = portalVersionDataList.OrderBy(
                    portalVersionData => sortedPortalVersionMeetingDataList.FindIndex(
                        portalVersionMeetingData => portalVersionData.RoomToken == portalVersionMeetingData.roomToken)
                    ).ToList();

                // Flags to decide whether to show versionInfo
                bool hideVersionText = portalVersionDataList.Count > 1;

                // Each item receives !hideVersionText, which is true only when this portal has at
                // most one entry left after filtering.
                for (int j = 0; j < portalVersionDataList.Count; j++)
                {
                    Altatro.Portal.AltatroSuperAppPortalModel portalVersionData = portalVersionDataList[j];

                    string roomToken = portalVersionData.RoomToken;
                    if (string.IsNullOrEmpty(roomToken))
                    {
                        Debug.LogError($"[MinimapGridView::CreateAllItemsCoroutine] The portal {i}'s roomToken is null. Ignore this.");
                        continue;
                    }

                    // A room missing from PortalToFloorDict gets an empty floor name. It matches
                    // no floor with a non-empty name, so it appears only when all floors are
                    // shown.
                    string floorName = string.Empty;
                    if (MinimapDevice.PortalToFloorDict.ContainsKey(roomToken))
                        floorName = MinimapDevice.PortalToFloorDict[roomToken];
                    if (currentFloorName != floorName && currentShowFloorIndex != -1)
                    {
                        continue;
                    }

                    // Get room type
                    string roomType = CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingType(roomToken);

                    // Container rooms use the open-space item template. Persistent and dynamic
                    // rooms use the regular template but go into separate lists. Any other type
                    // creates no item.
                    if (roomType == CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
                    {
                        GameObject openSpaceGridItem = CreateOpenSpaceGridItem(tempGridItemRootObject.transform, portalVersionData, mapMenuController, !hideVersionText);
                        openSpaceGridItemList.Add(openSpaceGridItem);
                        continue;
                    }
                    if (roomType == CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
                    {
                        GameObject persistentSpaceGridItem = CreateGridItem(tempGridItemRootObject.transform, portalVersionData, mapMenuController, !hideVersionText);
                        persistentSpaceGridItemList.Add(persistentSpaceGridItem);
                        continue;
                    }
                    if (roomType == CommonComponent.ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                    {
                        GameObject dynamicSpaceGridItem = CreateGridItem(tempGridItemRootObject.transform, portalVersionData, mapMenuController, !hideVersionText);
                        dynamicSpaceGridItemList.Add(dynamicSpaceGridItem);
                        continue;
                    }
                }
            }

            // Container
            if (openSpaceGridItemList.Count > 0)
            {
                // These are localization keys that MinimapGridViewGroupTitle looks up. Each title
                // and group is made the last child of its template's parent, so the order of
                // creation (container, persistent, dynamic, each title before its group) sets
                // their order among siblings. Nothing after the portal loop yields, so once the
                // loop ends, all groups are built in the same frame.
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Container";
                string hintKey = "STRING_Map_GridView_Tips_Container";
                openSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                openSpaceGridGroupObject = CreateGridGroupObject(openSpaceGridGroupTemplateObj);

                for (int i = 0; i < openSpaceGridItemList.Count; i++)
                {
                    // This moves the item out of the temporary root. SetParent keeps the world
                    // transform by default, so the local values are copied from the template
                    // afterwards.
                    openSpaceGridItemList[i].transform.SetParent(openSpaceGridGroupObject.transform);
                    openSpaceGridItemList[i].transform.localPosition = openSpaceGridItemTemplateObj.transform.localPosition;
                    openSpaceGridItemList[i].transform.localRotation = openSpaceGridItemTemplateObj.transform.localRotation;
                    openSpaceGridItemList[i].transform.localScale = openSpaceGridItemTemplateObj.transform.localScale;
                }
            }

            // Persistent
            if (persistentSpaceGridItemList.Count > 0)
            {
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Persistent";
                string hintKey = "STRING_Map_GridView_Tips_Persistent";
                persistentSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                // Persistent and dynamic groups both clone gridGroupTemplateObj; only their title
                // keys and their lists differ.
                persistentSpaceGridGroupObject = CreateGridGroupObject(gridGroupTemplateObj);

                for (int i = 0; i < persistentSpaceGridItemList.Count; i++)
                {
                    persistentSpaceGridItemList[i].transform.SetParent(persistentSpaceGridGroupObject.transform);
                    persistentSpaceGridItemList[i].transform.localPosition = gridItemTemplateObj.transform.localPosition;
                    persistentSpaceGridItemList[i].transform.localRotation = gridItemTemplateObj.transform.localRotation;
                    persistentSpaceGridItemList[i].transform.localScale = gridItemTemplateObj.transform.localScale;
                }
            }

            // Dynamic
            if (dynamicSpaceGridItemList.Count > 0)
            {
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Dynamic";
                string hintKey = "STRING_Map_GridView_Tips_Dynamic";
                dynamicSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                dynamicSpaceGridGroupObject = CreateGridGroupObject(gridGroupTemplateObj);
                for (int i = 0; i < dynamicSpaceGridItemList.Count; i++)
                {
                    dynamicSpaceGridItemList[i].transform.SetParent(dynamicSpaceGridGroupObject.transform);
                    dynamicSpaceGridItemList[i].transform.localPosition = gridItemTemplateObj.transform.localPosition;
                    dynamicSpaceGridItemList[i].transform.localRotation = gridItemTemplateObj.transform.localRotation;
                    dynamicSpaceGridItemList[i].transform.localScale = gridItemTemplateObj.transform.localScale;
                }
            }
        }

        /// <summary>
        /// Clones the title template next to the original, activates it and sets its keys. The
        /// template must carry a MinimapGridViewGroupTitle component.
        /// </summary>
        private GameObject CreateGridGroupTitle(string titleKey, string hintKey)
        {
            GameObject gridGroupTitleObj = Instantiate(gridTitleTemplateObj) as GameObject;
            gridGroupTitleObj.transform.SetParent(gridTitleTemplateObj.transform.parent);
            gridGroupTitleObj.transform.localPosition = gridTitleTemplateObj.transform.localPosition;
            gridGroupTitleObj.transform.localRotation = gridTitleTemplateObj.transform.localRotation;
            gridGroupTitleObj.transform.localScale = gridTitleTemplateObj.transform.localScale;
            gridGroupTitleObj.SetActive(true);

            MinimapGridViewGroupTitle groupTitle = gridGroupTitleObj.GetComponent<MinimapGridViewGroupTitle>();
            groupTitle.SetTitleKey(titleKey);
            groupTitle.SetHintKey(hintKey);
            return gridGroupTitleObj;
        }

        /// <summary>
        /// Clones a group template next to the original, with the same local transform, and
        /// activates it. The caller then moves items into it.
        /// </summary>
        private GameObject CreateGridGroupObject(GameObject templateObj)
        {
            GameObject groupObject = Instantiate(templateObj) as GameObject;
            groupObject.transform.SetParent(templateObj.transform.parent);
            groupObject.transform.localPosition = templateObj.transform.localPosition;
            groupObject.transform.localRotation = templateObj.transform.localRotation;
            groupObject.transform.localScale = templateObj.transform.localScale;
            groupObject.SetActive(true);
            return groupObject;
        }

        /// <summary>
        /// Creates an item under parentTransform, or next to the template when parentTransform is
        /// null, and activates it. It then gives the portal entry, the controller and the
        /// version-text flag to the item's MinimapGridItem and records the item so the next rebuild
        /// destroys it.
        /// </summary>
        private GameObject CreateOpenSpaceGridItem(Transform parentTransform, Altatro.Portal.AltatroSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject miniGridItem = Instantiate(openSpaceGridItemTemplateObj) as GameObject;
            miniGridItem.transform.SetParent(parentTransform == null ? openSpaceGridItemTemplateObj.transform.parent : parentTransform);
            miniGridItem.transform.localPosition = openSpaceGridItemTemplateObj.transform.localPosition;
            miniGridItem.transform.localRotation = openSpaceGridItemTemplateObj.transform.localRotation;
            miniGridItem.transform.localScale = openSpaceGridItemTemplateObj.transform.localScale;
            miniGridItem.SetActive(true);

            MinimapGridItem script = miniGridItem.GetComponent<MinimapGridItem>();
            script.SetRoomInformation(portalData, mapMenuController, hideVersionText);
            script.UpdateRoomState();
            script.SetPreviewImage();
            currentGridItemObjList.Add(miniGridItem);
            return miniGridItem;
        }

        /// <summary>
        /// Regular-template counterpart of CreateOpenSpaceGridItem, used for persistent and dynamic
        /// rooms.
        /// </summary>
        private GameObject CreateGridItem(Transform parentTransform, Altatro.Portal.AltatroSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject miniGridItem = Instantiate(gridItemTemplateObj) as GameObject;
            miniGridItem.transform.SetParent(parentTransform == null ? gridItemTemplateObj.transform.parent : parentTransform);
            miniGridItem.transform.localPosition = gridItemTemplateObj.transform.localPosition;
            miniGridItem.transform.localRotation = gridItemTemplateObj.transform.localRotation;
            miniGridItem.transform.localScale = gridItemTemplateObj.transform.localScale;
            miniGridItem.SetActive(true);

            MinimapGridItem script = miniGridItem.GetComponent<MinimapGridItem>();
            script.SetRoomInformation(portalData, mapMenuController, hideVersionText);
            script.UpdateRoomState();
            script.SetPreviewImage();
            currentGridItemObjList.Add(miniGridItem);
            return miniGridItem;
        }
    }
}
