/*
 * Turns placeholder objects that a visual-scripting scene raises as events into working
 * meeting-room features. Each subscribed handler receives an event carrying a placeholder
 * GameObject and usually the objects for the button's normal, hover and pressed states. The
 * handler either attaches components to the placeholder or instantiates a prefab in its place and
 * copies its transform. The reaction-building helpers are shared by the timeline, area-trigger and
 * interact-button handlers, which all register reactions on a controller. Four counters persist
 * across events so that big screens, portal buttons, link buttons and transfer buttons each
 * receive increasing indices in the order their events arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CommonComponent;
using Cysharp.Threading.Tasks;
using GarveRex.Events;
using GarveRex.Models;
using UnityEngine.Events;

namespace GarveRex.Manager
{
    public class AltatroCustomSceneManager : ManagerComponent<AltatroCustomSceneManager>
    {
        /// <summary>
        /// Counters live as long as this component instance and are never reset here.
        /// bigScreenIndex both numbers the screens and caps them at two. The link counter is shared
        /// by URL and deep-link buttons, so the two kinds draw from one sequence.
        /// </summary>
        private int bigScreenIndex = 0;
        private int portalIndex = 0;
        private int linkBtnIndex = 0;
        private int transferIndex = 0;

        /// <summary>
        /// Subscriptions exist only while the component is enabled. Events raised while it is
        /// disabled are not handled here, so placeholders sent then get no feature.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StartListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StartListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StartListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StartListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StartListeningEvent<AddChairStyle>(OnAddChairStyle);
            EventBus.StartListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StartListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);
            EventBus.StartListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StartListeningEvent<AddUrlLinkButton>(OnAddUrlLinkButton);
            EventBus.StartListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StartListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StartListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StartListeningEvent<AddDecoWall>(OnAddDecoWall);
            EventBus.StartListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StartListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StartListeningEvent<AddInteractButton>(OnAddInteractButton);

            EventBus.StartListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
        }

        /// <summary>
        /// Every subscription made in OnEnable is removed here with the same handler, so that
        /// re-enabling the component does not register a handler twice. Any new event type must be
        /// added to both lists.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StopListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StopListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StopListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StopListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StopListeningEvent<AddChairStyle>(OnAddChairStyle);
            EventBus.StopListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StopListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);
            EventBus.StopListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StopListeningEvent<AddUrlLinkButton>(OnAddUrlLinkButton);
            EventBus.StopListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StopListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StopListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StopListeningEvent<AddDecoWall>(OnAddDecoWall);
            EventBus.StopListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StopListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StopListeningEvent<AddInteractButton>(OnAddInteractButton);
            EventBus.StopListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
        }

        /// <summary>
        /// Marks the placeholder as a valid teleport destination by adding a TeleportableObject
        /// tagged Valid. It then moves the placeholder onto the "Teleport" layer.
        /// </summary>
        private void OnAddTeleportArea(AddTeleportArea theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddTeleportArea]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTeleportArea]: go: null");
                return;
            }
            VRMeeting.Teleport.TeleportableObject teleportObj = go.AddComponent<VRMeeting.Teleport.TeleportableObject>();
            if (null != teleportObj)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTeleportArea]: Add teleportable component");
                teleportObj.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Valid;
                // GetMask returns 0 when no layer of that name is defined in the project. In that
                // case the object keeps its current layer rather than receiving the -1 that
                // NameToLayer would return for a missing name.
                int layerMaskValue = LayerMask.GetMask("Teleport");
                if( layerMaskValue > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }

        /// <summary>
        /// Mirror of OnAddTeleportArea with the tag set to Invalid. The area is still placed on the
        /// Teleport layer, so teleport raycasts can hit it and reject it instead of passing through
        /// to what lies behind.
        /// </summary>
        private void OnAddNonTeleportArea(AddNonTeleportArea theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddNonTeleportArea]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddNonTeleportArea]: go: null");
                return;
            }
            VRMeeting.Teleport.TeleportableObject teleportObj = go.AddComponent<VRMeeting.Teleport.TeleportableObject>();
            if (null != teleportObj)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddNonTeleportArea]: Add non teleportable component");
                teleportObj.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Invalid;
                int layerMaskValue = LayerMask.GetMask("Teleport");
                if (layerMaskValue > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }

        /// <summary>
        /// Adds one spawn-locations component to the placeholder, then one spawn-info component per
        /// listed marker, all on the same placeholder. Each info takes its marker's world position
        /// and rotation. A null list or a null marker adds nothing for that entry.
        /// </summary>
        private void OnAddSpawLocation(AddSpawLocation theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddSpawLocation]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddSpawLocation]: go: null");
                return;
            }
            VRMeeting.VRMeetingAvatarSpawnLocations avatarSpawnLocations = go.AddComponent<VRMeeting.VRMeetingAvatarSpawnLocations>();

            if (theEvent.listSpawInfo != null)
            {
                foreach(SpawInfo spawInfo in theEvent.listSpawInfo)
                {
                    if(null != spawInfo.go)
                    {
                        Debug.Log("[AltatroCustomSceneManager]:[OnAddSpawLocation]: spawInfo: " + spawInfo.go.name);
                        VRMeeting.VRMeetingAvatarSpawnInfo avatarSpawnInfo = go.AddComponent<VRMeeting.VRMeetingAvatarSpawnInfo>();
                        if (null != avatarSpawnInfo)
                        {
                            Debug.Log("[SpawnLocation]:[AddSpawInfoComponent]: " + go.name);
                            avatarSpawnInfo.avatarSpawnPosition = spawInfo.go.transform.position;
                            avatarSpawnInfo.avatarSpawnRotation = spawInfo.go.transform.rotation;
                            // Negative radii are clamped, so a radius of -1.5 becomes 0 and the
                            // avatar spawns exactly on the marker, while 2.0 passes through
                            // unchanged.
                            float radius = spawInfo.radius;
                            if (radius < 0f)
                            {
                                radius = 0f;
                            }
                            avatarSpawnInfo.avatarSpawnRadius = radius;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the placeholder with an instance of the BigScreenRoot resource and gives the
        /// controller the next screen index. The cap is reached once bigScreenIndex is 2, so the
        /// first screen gets index 0, the second gets index 1, and a third event returns early.
        /// </summary>
        private void OnAddBigScreen(AddBigScreen theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddBigScreen]");
            // The cap is checked before the null check and the prefab load. A third screen event
            // therefore leaves its placeholder in the scene untouched.
            if (bigScreenIndex >= 2)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddBigScreen]: max limit");
                return;
            }

            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddBigScreen]: go: null");
                return;
            }
            UnityEngine.Object tempBigScreenObj = Resources.Load("BigScreen/BigScreenRoot");
            if (null == tempBigScreenObj)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddBigScreen]: tempBigScreenObj: null");
                return;
            }
            GameObject bigScreenObj = GameObject.Instantiate(tempBigScreenObj) as GameObject;
            if(null != bigScreenObj)
            {
                VRMeeting.NORVATECBigScreen.NORVATECBigScreenController norvatecBigScreenController = bigScreenObj.GetComponent<VRMeeting.NORVATECBigScreen.NORVATECBigScreenController>();
                if(null != norvatecBigScreenController)
                {
                    // The counter advances only when the instance carries the controller. An
                    // instance without one is still positioned, and the placeholder is still
                    // destroyed, but that instance does not use up one of the two slots.
                    norvatecBigScreenController.SetScreenIndex(bigScreenIndex);
                    Debug.Log("[AltatroCustomSceneManager]:[OnAddBigScreen]: index : " + bigScreenIndex);
                    bigScreenIndex++;
                }

                // The copy is made under the same parent using local values, so the new screen
                // occupies the placeholder's exact pose. It stays correct only while the
                // placeholder is still alive to be read, which is why it is destroyed last.
                bigScreenObj.transform.SetParent(theEvent.theGameobject.transform.parent);
                bigScreenObj.transform.localScale = theEvent.theGameobject.transform.localScale;
                bigScreenObj.transform.localPosition = theEvent.theGameobject.transform.localPosition;
                bigScreenObj.transform.localRotation = theEvent.theGameobject.transform.localRotation;

                GameObject.Destroy(theEvent.theGameobject);
            }
        }

        /// <summary>
        /// Turns the placeholder into a custom-shaped table and builds one teleportable seat target
        /// per listed seat object. It then hands all the seats to the table.
        /// </summary>
        private void OnAddSeat(AddSeat theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddSeat]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddSeat]: go: null");
                return;
            }
            VRMeeting.Table.Table table = theEvent.theGameobject.AddComponent<VRMeeting.Table.Table>();
            if (null != table)
            {
                // Forces the table into its custom shape before seats are assigned, so the table
                // uses the seats supplied below instead of any generated layout.
                table.ForceSetShapeAndSizeToCustom();
                List<VRMeeting.Table.TeleportableSeat> listSeat = new List<VRMeeting.Table.TeleportableSeat>();
                if (theEvent.listSeat != null && theEvent.listSeat.Count > 0)
                {
                    GameObject seatPrefab = Resources.Load("Table/SeatTarget") as GameObject;
                    if (seatPrefab != null)
                    {
                        // The loop index n is written to both the chair's ChairHelper and its
                        // TeleportableSeat, which pairs them by number. Skipped entries still use
                        // up an index: a list of [A, null, C] yields seats 0 and 2, with no seat
                        // 1.
                        for (int n = 0; n < theEvent.listSeat.Count; n++)
                        {
                            if (theEvent.listSeat[n] == null)
                            {
                                Debug.LogError("[AltatroCustomSceneManager]:[OnAddSeat]: theEvent.listSeat[n]: null");
                                continue;
                            }

                            VRMeeting.Table.FixedChair.ChairHelper chairHelper = theEvent.listSeat[n].AddComponent<VRMeeting.Table.FixedChair.ChairHelper>();
                            chairHelper.SeatIndex = n;
                            // The seat target is parented under the table but given the chair's
                            // world position. It takes a fixed local scale of 0.1 on each axis and
                            // the table's rotation, not the chair's.
                            GameObject seatObj = GameObject.Instantiate<GameObject>(seatPrefab, table.transform);
                            seatObj.transform.position = theEvent.listSeat[n].transform.position;
                            seatObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                            seatObj.transform.localRotation = Quaternion.identity;
                            VRMeeting.Table.TeleportableSeat teleportableSeat = seatObj.GetComponent<VRMeeting.Table.TeleportableSeat>();
                            if (teleportableSeat == null)
                            {
                                Debug.LogError("[AltatroCustomSceneManager]:[OnAddSeat]: teleportableSeat: null");
                                continue;
                            }
                            Debug.Log("[AltatroCustomSceneManager]:[OnAddSeat]: Add Seat");
                            teleportableSeat.SeatIndex = n;
                            teleportableSeat.CurrentTeleportingTag = VRMeeting.Teleport.TeleportingTag.Valid;
                            listSeat.Add(teleportableSeat);
                        }
                    }
                }
                // Runs even when no seats were built, in which case the table is given an empty
                // array. AssignSeats must precede SetupSeats so that setup works on the assigned
                // set.
                table.AssignSeats(listSeat.ToArray());
                table.SetupSeats();
                table.gameObject.AddComponent<VRMeeting.Table.AlwaysOnTableHandler>();
            }
        }

        /// <summary>
        /// Registers per-region chair styles on the scene-wide chair-style device. It reuses the
        /// device found in the scene, or creates one on a new "ChairStyleDevice" object beside the
        /// placeholder. A second event adds its styles to the same device.
        /// </summary>
        private void OnAddChairStyle(AddChairStyle theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddChairStyle]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddChairStyle]: go: null");
                return;
            }
            VRMeeting.AvatarChairStyleDevice avatarChairStyleDevice = GameObject.FindObjectOfType<VRMeeting.AvatarChairStyleDevice>();
            if (null == avatarChairStyleDevice)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddChairStyle]: Create Chair Style Device");
                GameObject avatarChairStyleDeviceObj = new GameObject("ChairStyleDevice");
                avatarChairStyleDeviceObj.transform.parent = theEvent.theGameobject.transform.parent;
                avatarChairStyleDevice = avatarChairStyleDeviceObj.AddComponent<VRMeeting.AvatarChairStyleDevice>();
            }
            if (null != avatarChairStyleDevice)
            {
                if (theEvent.listChairStyle != null)
                {
                    List<VRMeeting.Data.CustomSceneAvatarChairStyleData> listCustomSceneAvatarChairStyle = new List<VRMeeting.Data.CustomSceneAvatarChairStyleData>();
                    // Each non-null entry becomes one data record whose chairId is the string form
                    // of its chairStyleType. Null entries are skipped, and all records are passed
                    // in one call after the loop.
                    for (int n = 0; n < theEvent.listChairStyle.Count; n++)
                    {
                        if(theEvent.listChairStyle[n] != null)
                        {
                            Debug.Log("[AltatroCustomSceneManager]:[OnAddChairStyle]: Set Chair Style: " + theEvent.listChairStyle[n].regionId + " " + theEvent.listChairStyle[n].chairStyleType);
                            VRMeeting.Data.CustomSceneAvatarChairStyleData customSceneAvatarChairStyleData = new VRMeeting.Data.CustomSceneAvatarChairStyleData();
                            customSceneAvatarChairStyleData.regionId = theEvent.listChairStyle[n].regionId;
                            customSceneAvatarChairStyleData.chairId = theEvent.listChairStyle[n].chairStyleType.ToString();
                            listCustomSceneAvatarChairStyle.Add(customSceneAvatarChairStyleData);
                        }
                    }
                    avatarChairStyleDevice.AddChairStyle(listCustomSceneAvatarChairStyle.ToArray());
                }
                else
                {
                    Debug.Log("[AltatroCustomSceneManager]:[OnAddChairStyle]: theEvent.listChairStyle is null");
                }
            }
        }

        /// <summary>
        /// Ensures that at most this handler adds a single subregion device to the scene. If any
        /// SubregionDevice already exists, the event does nothing; otherwise the device is added to
        /// this event's placeholder.
        /// </summary>
        private void OnAddSubRegion(AddSubRegion theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddSubRegion]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddSubRegion]: go: null");
                return;
            }
            VRMeeting.RoomSubregion.SubregionDevice subregionDevice = GameObject.FindObjectOfType<VRMeeting.RoomSubregion.SubregionDevice>();
            if(null == subregionDevice)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddSubRegion]: Add Sub Region Device");
                theEvent.theGameobject.AddComponent<VRMeeting.RoomSubregion.SubregionDevice>();
            }
        }

        /// <summary>
        /// Finds or creates the scene's single room-sound device. It then passes the default audio
        /// together with region-to-AudioSource pairs built from the event.
        /// </summary>
        private void OnAddRoomSoundSetting(AddRoomSoundSetting theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[AddRoomSoundSetting]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[AddRoomSoundSetting]: go: null");
                return;
            }
            VRMeeting.RoomSoundSettingDevice roomSoundSettingDevice = GameObject.FindObjectOfType<VRMeeting.RoomSoundSettingDevice>();
            if (null == roomSoundSettingDevice)
            {
                Debug.Log("[AltatroCustomSceneManager]:[AddRoomSoundSetting]: Create RoomSoundSetting Device");
                roomSoundSettingDevice = theEvent.theGameobject.AddComponent<VRMeeting.RoomSoundSettingDevice>();
            }
            if (null != roomSoundSettingDevice)
            {
                List<KeyValuePair<string, AudioSource>> listAudioSourceCustomSetting = new List<KeyValuePair<string, AudioSource>>();
                // Only region settings that have a voice AudioSource become pairs. A region
                // without one is left out and falls under whatever the device does with
                // theDefaultAudio.
                foreach (AudioRegionSetting audioRegionSetting in theEvent.listAudioRegionSetting)
                {
                    if(null != audioRegionSetting.voiceAudioSourceSetting)
                    {
                        Debug.Log("[AltatroCustomSceneManager]:[AddRoomSoundSetting]: " + audioRegionSetting.regionId);
                        listAudioSourceCustomSetting.Add(new KeyValuePair<string, AudioSource>(audioRegionSetting.regionId, audioRegionSetting.voiceAudioSourceSetting));
                    }
                }
                roomSoundSettingDevice.SetCustomSceneDataByVisualScripting(theEvent.theDefaultAudio, listAudioSourceCustomSetting);
            }
        }

        /// <summary>
        /// Instantiates the open-portal switcher prefab in the placeholder's place and wires the
        /// closed and opened button visuals to its two UI helpers. It then configures the deep link
        /// with the portal object's pose and a tag-based URI. Any missing prefab or component
        /// aborts setup, and the placeholder is not destroyed on any path.
        /// </summary>
        private void OnAddPortalButton(AddPortalButton theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddPortalButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddPortalButton]: go: null");
                return;
            }
            UnityEngine.Object tempPortalButtonObj = Resources.Load("CustomScenePrefabs/CustomSceneOpenPortalSwitcherObj");
            if (null == tempPortalButtonObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: portalPrefab is null");
                return;
            }

            GameObject portalBtnObj = GameObject.Instantiate(tempPortalButtonObj) as GameObject;
            if (null == portalBtnObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: portalObj is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddPortalButton]: setup portalObj");
            portalBtnObj.transform.SetParent(theEvent.theGameobject.transform.parent);
            portalBtnObj.transform.localScale = theEvent.theGameobject.transform.localScale;
            portalBtnObj.transform.localPosition = theEvent.theGameobject.transform.localPosition;
            portalBtnObj.transform.localRotation = theEvent.theGameobject.transform.localRotation;

            VRMeeting.Altatro.Portal.AltatroDeeplinkPosterUiHelper deeplinkPosterUiHelper = portalBtnObj.GetComponent<VRMeeting.Altatro.Portal.AltatroDeeplinkPosterUiHelper>();
            if(null == deeplinkPosterUiHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: deeplinkPosterUiHelper is null");
                return;
            }

            VRMeeting.Altatro.Portal.AltatroOpenSuperAppPortalBtnSwitcher portalBtn = portalBtnObj.GetComponent<VRMeeting.Altatro.Portal.AltatroOpenSuperAppPortalBtnSwitcher>();
            if(null == portalBtn)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: portalBtn is null");
                return;
            }

            // The switcher's normalBtn object holds the helper for the closed state and pressedBtn
            // holds the one for the opened state. Both must exist before anything is configured.
            VRMeeting.Altatro.Portal.AltatroCustomSceneOpenPortalUiHelper defaultPortalUiHelper = portalBtn.normalBtn.gameObject.GetComponent<VRMeeting.Altatro.Portal.AltatroCustomSceneOpenPortalUiHelper>();
            VRMeeting.Altatro.Portal.AltatroCustomSceneOpenPortalUiHelper openPortalUiHelper = portalBtn.pressedBtn.gameObject.GetComponent<VRMeeting.Altatro.Portal.AltatroCustomSceneOpenPortalUiHelper>();
            if (null == defaultPortalUiHelper || null == openPortalUiHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: PortalUiHelper is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddPortalButton]: Setup Button");
            // Only the closed-state helper is numbered. portalIndex advances once per button that
            // gets this far, so the first portal gets 0 and the next gets 1.
            defaultPortalUiHelper.SetIndex(portalIndex);
            portalIndex++;

            defaultPortalUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton, theEvent.theGameobject.transform);
            openPortalUiHelper.SetupInteractBtn(theEvent.openedNormalButton, theEvent.openedHoverButton, theEvent.openedPressedButton, theEvent.theGameobject.transform);
            // Hover and pressed visuals start hidden, so only the normal visual shows until the
            // helper swaps them on interaction. The opened-state visuals are not toggled here.
            theEvent.hoverButton.SetActive(false);
            theEvent.pressedButton.SetActive(false);

            Vector3 posPortal = Vector3.zero;
            Vector3 rotPortal = Vector3.zero;
            // A missing portal object is logged but does not abort setup; the deep link then
            // receives zero vectors. When the portal object is present, its pose is read first and
            // it is destroyed afterwards.
            if (theEvent.portalObject == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPortalButton]: theEvent.portalObject is null");
            }
            else
            {
                posPortal = theEvent.portalObject.transform.position;
                Debug.Log("[AltatroCustomSceneManager]:[OnAddPortalButton]: Portal Position: " + theEvent.portalObject.transform.position.x + " " + theEvent.portalObject.transform.position.y + " " + theEvent.portalObject.transform.position.z);
                rotPortal = new Vector3(theEvent.portalObject.transform.rotation.x, theEvent.portalObject.transform.rotation.y, theEvent.portalObject.transform.rotation.z);
                GameObject.Destroy(theEvent.portalObject);
            }

            // The URI is the fixed prefix followed directly by the tag id, so an id of 7 gives
            // "deeplinktag7".
            string uri = "deeplinktag" + theEvent.deepLinkTagId;

            deeplinkPosterUiHelper.SetCustomSceneDeepLink(defaultPortalUiHelper, openPortalUiHelper, posPortal, rotPortal, uri, null, null, theEvent.theGameobject.transform);
        }

        /// <summary>
        /// Builds link data that carries only a URL and the next shared link index. Instantiation
        /// and wiring are handed off to SetLinkButton.
        /// </summary>
        private void OnAddUrlLinkButton(AddUrlLinkButton theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddUrlLinkButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddUrlLinkButton]: go: null");
                return;
            }
            VRMeeting.Data.CustomSceneDirectLinkData linkData = new VRMeeting.Data.CustomSceneDirectLinkData();
            // The index is consumed before SetLinkButton runs. If that method returns early, this
            // number is skipped and the next link button takes the one after it.
            linkData.index = linkBtnIndex;
            linkBtnIndex++;
            linkData.Uri = theEvent.url;

            SetLinkButton(linkData, theEvent.theGameobject, theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
        }

        /// <summary>
        /// Same flow as the URL button, except that the data carries a package name instead of a
        /// URI. Both handlers share linkBtnIndex, so a URL button, then a deep-link button, then
        /// another URL button receive 0, 1 and 2.
        /// </summary>
        private void OnAddDeepLinkButton(AddDeepLinkButton theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddDeepLinkButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddDeepLinkButton]: go: null");
                return;
            }
            VRMeeting.Data.CustomSceneDirectLinkData linkData = new VRMeeting.Data.CustomSceneDirectLinkData();
            linkData.index = linkBtnIndex;
            linkBtnIndex++;
            linkData.intentPackage = theEvent.packageName;

            SetLinkButton(linkData, theEvent.theGameobject, theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
        }

        /// <summary>
        /// Common builder for URL and deep-link buttons. It instantiates the direct-link prefab
        /// beside the source object, gives it a collider shaped like the source's, hooks up the
        /// three visual states, and finally passes in the link data. The source object is left in
        /// place.
        /// </summary>
        private void SetLinkButton(VRMeeting.Data.CustomSceneDirectLinkData linkData, GameObject sourceObj, GameObject normalButton, GameObject hoverButton, GameObject pressedButton)
        {
            Debug.Log("[AltatroCustomSceneManager]:[SetLinkButton]");
            UnityEngine.Object tempLinkBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneDirectLinkObj");
            if (null == tempLinkBtnObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[SetLinkButton]: linkTemplate is null");
                return;
            }

            GameObject linkBtn = GameObject.Instantiate(tempLinkBtnObj) as GameObject;
            if (null == linkBtn)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[SetLinkButton]: linkBtn is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[SetLinkButton]: Setup Button Collider");
            // Assigning the parent keeps world values, but all three local values are then
            // overwritten with the source's. The result is that the button matches the source's
            // pose under the same parent.
            linkBtn.transform.parent = sourceObj.transform.parent;
            linkBtn.transform.localPosition = sourceObj.transform.localPosition;
            linkBtn.transform.localRotation = sourceObj.transform.localRotation;
            linkBtn.transform.localScale = sourceObj.transform.localScale;

            // A new BoxCollider is always added. It copies size and center only when the source
            // has a BoxCollider; otherwise it keeps Unity's default collider size.
            BoxCollider boxColliderNew = linkBtn.AddComponent<BoxCollider>();
            BoxCollider source = sourceObj.GetComponent<BoxCollider>();
            if (source != null)
            {
                boxColliderNew.size = source.size;
                boxColliderNew.center = source.center;
            }

            VRMeeting.Altatro.CustomScene.AltatroCustomSceneInteractButtonUiHelper btnUiHelper = linkBtn.GetComponent<VRMeeting.Altatro.CustomScene.AltatroCustomSceneInteractButtonUiHelper>();
            if (null == btnUiHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[SetLinkButton]: btnUiHelper is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[SetLinkButton]: Setup Button Hover");
            btnUiHelper.SetupInteractBtn(normalButton, hoverButton,pressedButton);
            // Only the normal visual stays in its current state; the hover and pressed visuals are
            // hidden until interaction. The visual helper must be set up before the link data,
            // because a missing portal helper returns after the visuals are already wired.
            hoverButton.SetActive(false);
            pressedButton.SetActive(false);

            VRMeeting.Altatro.Portal.AltatroOpenSuperAppPortalUiHelper portalUiHelper = linkBtn.GetComponent<VRMeeting.Altatro.Portal.AltatroOpenSuperAppPortalUiHelper>();
            if (null == portalUiHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[SetLinkButton]: portalUiHelper is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[SetLinkButton]: Setup Link Data");
            portalUiHelper.SetupCustomSceneDirectLinkData(linkData);
        }

        /// <summary>
        /// Instantiates the transfer prefab in the placeholder's place and copies its collider and
        /// visual states. It then passes the destination object's world pose to the transfer helper
        /// together with the next transfer index.
        /// </summary>
        private void OnAddTransferButton(AddTransferButton theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddTransferButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTransferButton]: go: null");
                return;
            }
            UnityEngine.Object tempTransferBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneTransferObj");
            if (null == tempTransferBtnObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddTransferButton]: transferBtnObj is null");
                return;
            }

            GameObject transferBtn = GameObject.Instantiate(tempTransferBtnObj) as GameObject;
            if (null == transferBtn)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddTransferButton]: transferBtn is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddTransferButton]: Set Button");
            transferBtn.transform.SetParent(theEvent.theGameobject.transform.parent);
            transferBtn.transform.localPosition = theEvent.theGameobject.transform.localPosition;
            transferBtn.transform.localRotation = theEvent.theGameobject.transform.localRotation;
            transferBtn.transform.localScale = theEvent.theGameobject.transform.localScale;

            BoxCollider boxColliderNew = transferBtn.AddComponent<BoxCollider>();
            BoxCollider source = theEvent.theGameobject.GetComponent<BoxCollider>();
            if (source != null)
            {
                boxColliderNew.size = source.size;
                boxColliderNew.center = source.center;
            }

            VRMeeting.Altatro.CustomScene.AltatroCustomSceneTransferUiHelper transferHelper = transferBtn.GetComponent<VRMeeting.Altatro.CustomScene.AltatroCustomSceneTransferUiHelper>();
            if (null == transferHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddTransferButton]: transferHelper is null");
                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddTransferButton]: Set Transfer Button");
            transferHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
            theEvent.hoverButton.SetActive(false);
            theEvent.pressedButton.SetActive(false);

            VRMeeting.Data.CustomSceneTransferData customSceneTransferData = new VRMeeting.Data.CustomSceneTransferData();
            // Destination values are taken from world-space position and from the raw x, y and z
            // fields of the rotation quaternion.
            customSceneTransferData.destPositionX = theEvent.destinationObject.transform.position.x;
            customSceneTransferData.destPositionY = theEvent.destinationObject.transform.position.y;
            customSceneTransferData.destPositionZ = theEvent.destinationObject.transform.position.z;
            customSceneTransferData.destRotationX = theEvent.destinationObject.transform.rotation.x;
            customSceneTransferData.destRotationY = theEvent.destinationObject.transform.rotation.y;
            customSceneTransferData.destRotationZ = theEvent.destinationObject.transform.rotation.z;
            customSceneTransferData.index = transferIndex;

            transferHelper.Setup(customSceneTransferData);
            // Unlike the link counter, this index advances only after Setup, so failed setups
            // earlier in the method do not leave gaps. For example, a failed load followed by a
            // success still yields index 0.
            transferIndex++;
        }

        /// <summary>
        /// Replaces the placeholder with the bulletin template from the prefab manager, then sets
        /// the bulletin's UI tag. The placeholder is destroyed on both the success and the failure
        /// path.
        /// </summary>
        private void OnAddBulletin(AddBulletin theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddBulletin]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddBulletin]: go: null");
                return;
            }
            GameObject bulletinObj = GameObject.Instantiate(VRMeeting.VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroBulletinTemplate);
            if (null == bulletinObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddBulletin]: bulletin is null");

                GameObject.Destroy(theEvent.theGameobject);

                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddBulletin]: Set Bulletin");
            bulletinObj.transform.SetParent(theEvent.theGameobject.transform.parent);
            // World position and euler angles are copied, but the scale is copied as a local
            // value. The bulletin therefore matches the placeholder's size only under the shared
            // parent set just above.
            bulletinObj.transform.position = theEvent.theGameobject.transform.position;
            bulletinObj.transform.eulerAngles = new Vector3(theEvent.theGameobject.transform.eulerAngles.x, theEvent.theGameobject.transform.eulerAngles.y, theEvent.theGameobject.transform.eulerAngles.z);
            bulletinObj.transform.localScale = theEvent.theGameobject.transform.localScale;
            VRMeeting.Altatro.Bulletin.AltatroBulletinUIHelper bullitinUIHelper = bulletinObj.GetComponent<VRMeeting.Altatro.Bulletin.AltatroBulletinUIHelper>();
            bullitinUIHelper.SetUITag(theEvent.bulletinTag);

            GameObject.Destroy(theEvent.theGameobject);
        }

        /// <summary>
        /// Same replacement flow as the bulletin, using the deco-wall template and without any tag.
        /// </summary>
        private void OnAddDecoWall(AddDecoWall theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddDecoWall]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddDecoWall]: go: null");
                return;
            }
            GameObject decoObj = GameObject.Instantiate(VRMeeting.VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroDecoWallTemplate);
            if (null == decoObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddDecoWall]: decoWall is null");

                GameObject.Destroy(theEvent.theGameobject);

                return;
            }
            Debug.Log("[AltatroCustomSceneManager]:[OnAddDecoWall]: Set Deco Wall");
            decoObj.transform.SetParent(theEvent.theGameobject.transform.parent);
            decoObj.transform.position = theEvent.theGameobject.transform.position;
            // The wall is turned half a turn about the vertical axis, so a placeholder at yaw 30
            // gives a wall at yaw 210. This makes the wall's front face the opposite way from the
            // placeholder's forward direction.
            decoObj.transform.eulerAngles = new Vector3(theEvent.theGameobject.transform.eulerAngles.x, theEvent.theGameobject.transform.eulerAngles.y + 180, theEvent.theGameobject.transform.eulerAngles.z);
            decoObj.transform.localScale = theEvent.theGameobject.transform.localScale;

            GameObject.Destroy(theEvent.theGameobject);
        }

        /// <summary>
        /// Builds a timeline of reactions on the placeholder. It reuses or adds a
        /// TimeLineEventController, assigns the event's id, and adds each reaction with its start
        /// time. The list is sorted once at the end.
        /// </summary>
        private void OnAddTimeLineEvent(AddTimeLineEvent theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]: go: null");
                return;
            }

            VRMeeting.Interact.TimeLineEventController timeLineEventController = theEvent.theGameobject.GetComponent<VRMeeting.Interact.TimeLineEventController>();
            if(timeLineEventController == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]: Add TimeLineEventController");
                timeLineEventController = theEvent.theGameobject.AddComponent<VRMeeting.Interact.TimeLineEventController>();
            }

            if (timeLineEventController == null)
            {
                return;
            }

            timeLineEventController.id = theEvent.uniqueID;

            foreach (InteractReaction reaction in theEvent.listReaction)
            {
                if (reaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]: reaction: null");
                    continue;
                }
                Debug.Log("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]: " + reaction.interactType.ToString());
                // Start time defaults to 0 for any type not listed, and such reactions are still
                // passed to SetInteractReaction. Each case casts to the matching timeline model
                // type to read its startTime.
                float interactExecutTime = 0f;
                switch (reaction.interactType)
                {
                    case GarveRex.Models.InteractType.PlayVideo:
                        interactExecutTime = ((GarveRex.Models.TimeLinePlayVideo)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopVideo:
                        interactExecutTime = ((GarveRex.Models.TimeLineCloseVideo)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.PlayAudio:
                        interactExecutTime = ((GarveRex.Models.TimeLinePlayAudio)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopAudio:
                        interactExecutTime = ((GarveRex.Models.TimeLineStopAudio)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.CreateWeb:
                        interactExecutTime = ((GarveRex.Models.TimeLineCreateWeb)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.CloseWeb:
                        interactExecutTime = ((GarveRex.Models.TimeLineCloseWeb)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.ShowObject:
                        interactExecutTime = ((GarveRex.Models.TimeLineShowObject)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.HideObject:
                        interactExecutTime = ((GarveRex.Models.TimeLineHideObject)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.PlayAnimatior:
                        interactExecutTime = ((GarveRex.Models.TimeLinePlayAnimatior)reaction).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopAnimatior:
                        interactExecutTime = ((GarveRex.Models.TimeLineStopAnimatior)reaction).startTime;
                        break;
                    default:
                        break;
                }
                bool execute = false;
                // The same reaction object is read twice: once above for timing and once here to
                // build or reuse the component. execute is true for the play, show and create
                // variants.
                VRMeeting.Interact.InteractReactionBase interactReaction = SetInteractReaction(reaction, out execute);
                if (interactReaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddTimeLineEvent]: interactReaction: null");
                    continue;
                }
                timeLineEventController.AddReaction(interactReaction, execute, interactExecutTime);
            }
            
            // Sorting is done once after every reaction has been added rather than after each
            // insertion.
            timeLineEventController.SortReaction();
        }

        /// <summary>
        /// Configures a proximity trigger on the placeholder: its id, its trigger and reset radii,
        /// its reactions and its linked timeline objects. SetInit is called last, once everything
        /// is registered.
        /// </summary>
        private void OnAddAreaTrigger(AddAreaTrigger theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: go: null");
                return;
            }
            VRMeeting.Interact.AreaTriggerController areaTriggerController = theEvent.theGameobject.GetComponent<VRMeeting.Interact.AreaTriggerController>();
            if (areaTriggerController == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: Add AreaTrigger");
                areaTriggerController = theEvent.theGameobject.AddComponent<VRMeeting.Interact.AreaTriggerController>();
            }

            if (areaTriggerController == null)
            {
                return;
            }
            areaTriggerController.id = theEvent.uniqueID;
            Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: id: " + areaTriggerController.id);
            
            areaTriggerController.SetRadius(theEvent.triggerRadius, theEvent.resetRadius);


            foreach(InteractReaction reaction in theEvent.listReaction)
            {
                if(reaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: reaction: null");
                    continue;
                }
                bool execute = false;
                VRMeeting.Interact.InteractReactionBase interactReaction = SetInteractReaction(reaction, out execute);
                if (interactReaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: interactReaction: null");
                    continue;
                }
                areaTriggerController.AddReaction(interactReaction, execute);
                Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: " + reaction.interactType.ToString());
            }

            // Timeline entries that are null or have no timeline object are skipped silently,
            // without the error log that reactions get. The startEvent flag is passed through
            // unchanged.
            foreach(TimeLineEventModel timeLineEvt in theEvent.listTimeLineEvent)
            {
                if(timeLineEvt == null || timeLineEvt.timeLineObject == null)
                {
                    continue;
                }
                areaTriggerController.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log("[AltatroCustomSceneManager]:[OnAddAreaTrigger]: timeLineEvt: " + timeLineEvt.timeLineObject.name + " start: " + timeLineEvt.startEvent);
            }

            // Initialisation comes after the radii, reactions and timelines are in place, so the
            // controller starts with its full configuration.
            areaTriggerController.SetInit();
        }

        /// <summary>
        /// Creates the clickable part as a child of the placeholder, moves the placeholder's
        /// collider onto it, and attaches a button trigger that runs the event's reactions and
        /// timeline events. The placeholder itself stays in the scene.
        /// </summary>
        private void OnAddInteractButton(AddInteractButton theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddInteractButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: go: null");
                return;
            }

            UnityEngine.Object interactBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneInteractButton");
            if (null == interactBtnObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: tempInteractBtn is null");
                return;
            }

            GameObject btnObj = GameObject.Instantiate(interactBtnObj) as GameObject;
            if (null == btnObj)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: btnObj is null");
                return;
            }
            // The button sits at the placeholder's origin at unit local scale. Its local rotation
            // is not set here.
            btnObj.transform.SetParent(theEvent.theGameobject.transform);
            btnObj.transform.localPosition = Vector3.zero;
            btnObj.transform.localScale = Vector3.one;

            VRMeeting.Altatro.CustomScene.AltatroCustomSceneInteractButtonUiHelper interactButtonUiHelper = btnObj.GetComponent<VRMeeting.Altatro.CustomScene.AltatroCustomSceneInteractButtonUiHelper>();
            if (null == interactButtonUiHelper)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: interactButtonUiHelper is null");
                return;
            }
            interactButtonUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
            // Unlike the other button builders, this one explicitly turns the normal visual on, so
            // the button starts visible even if that object was authored inactive.
            theEvent.normalButton.SetActive(true);
            theEvent.hoverButton.SetActive(false);
            theEvent.pressedButton.SetActive(false);

            BoxCollider boxColliderNew = btnObj.AddComponent<BoxCollider>();
            if (theEvent.boxCollider != null)
            {
                boxColliderNew.size = theEvent.boxCollider.size;
                boxColliderNew.center = theEvent.boxCollider.center;
                // The placeholder's collider is disabled once its shape has been copied, so the
                // button's collider is the one the user hits. With no collider supplied, the new
                // one keeps default dimensions and the original is left as it was.
                theEvent.boxCollider.enabled = false;
                boxColliderNew.enabled = true;
            }
            else
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: boxCollider is null");
            }

            VRMeeting.Interact.ButtonTriggerController buttonTrigger = theEvent.theGameobject.GetComponent<VRMeeting.Interact.ButtonTriggerController>();
            // SetupButton is called only when this handler adds the trigger. A
            // ButtonTriggerController already on the placeholder is reused without being pointed
            // at this newly created button object.
            if(null == buttonTrigger)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddInteractButton]: add button trigger");
                buttonTrigger = theEvent.theGameobject.AddComponent<VRMeeting.Interact.ButtonTriggerController>();
                buttonTrigger.SetupButton(btnObj);
            }

            if(buttonTrigger == null)
            {
                return;
            }
            buttonTrigger.id = theEvent.uniqueID;
            Debug.Log("[AltatroCustomSceneManager]:[OnAddInteractButton]: id: " + buttonTrigger.id);
            buttonTrigger.isMultiPlayer = theEvent.enableMultiPlayer;
            foreach (InteractReaction reaction in theEvent.listReaction)
            {
                if (reaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: reaction: null");
                    continue;
                }
                bool execute = false;
                VRMeeting.Interact.InteractReactionBase interactReaction = SetInteractReaction(reaction, out execute);
                if (interactReaction == null)
                {
                    Debug.LogError("[AltatroCustomSceneManager]:[OnAddInteractButton]: interactReaction: null");
                    continue;
                }
                // Every reaction takes the button's multiplayer flag. Because
                // GetOrAddReactionComponent can return a shared component, the flag on that
                // component is the value from the last event that used it.
                interactReaction.isMultiPlayer = theEvent.enableMultiPlayer;
                buttonTrigger.AddReaction(interactReaction, execute);
                Debug.Log("[AltatroCustomSceneManager]:[OnAddInteractButton]: " + reaction.interactType.ToString());
            }

            foreach (TimeLineEventModel timeLineEvt in theEvent.listTimeLineEvent)
            {
                if (timeLineEvt == null || timeLineEvt.timeLineObject == null)
                {
                    continue;
                }
                buttonTrigger.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log("[AltatroCustomSceneManager]:[OnAddInteractButton]: timeLineEvt: " + timeLineEvt.timeLineObject.name + " start: " + timeLineEvt.startEvent);
            }
        }


        /// <summary>
        /// Returns the reaction component of type T that lives on the source object's parent and is
        /// keyed by the source object's name, adding one if none matches. For example, players
        /// "ScreenA" and "ScreenB" under one parent get two InteractVideo components, while a
        /// second reaction on "ScreenA" reuses the first. Two differently typed reactions on one
        /// object get separate components, and same-named siblings share one. The source must have
        /// a parent, and T must derive from InteractReactionBase for the id cast to work.
        /// </summary>
        private static T GetOrAddReactionComponent<T> (GameObject sourceObject) where T : UnityEngine.Component
        {
            T[] components = sourceObject.transform.parent.gameObject.GetComponents<T>();
            // With no component of this type yet, a new one is added at once and tagged with the
            // name, skipping the search.
            if (components == null || components.Length == 0)
            {
                T result = sourceObject.transform.parent.gameObject.AddComponent<T>();
                (result as VRMeeting.Interact.InteractReactionBase).id = sourceObject.name;
                return result;
            }
            for (int n = 0; n < components.Length; n++)
            {
                if(( components[n] as VRMeeting.Interact.InteractReactionBase ).id == sourceObject.name)
                {
                    return components[n];
                }
            }
            // Reached when components of type T exist but none carries this name. The new
            // component sits alongside the others on the same parent.
            T result2 = sourceObject.transform.parent.gameObject.AddComponent<T>();
            (result2 as VRMeeting.Interact.InteractReactionBase).id = sourceObject.name;
            return result2;
        }

        /// <summary>
        /// Maps a reaction model to its scene component. Each paired type shares one component
        /// kind: play and stop video, play and stop audio, create and close web, show and hide
        /// object, and the two animator types. The out flag is true for the play, show or create
        /// member of each pair and false for the stop, hide or close member. Unknown types return
        /// null with the flag false, and every caller skips a null result.
        /// </summary>
        private VRMeeting.Interact.InteractReactionBase SetInteractReaction(InteractReaction reaction, out bool execute)
        {
            Debug.Log("[AltatroCustomSceneManager]:[SetInteractReaction]");
            if (reaction == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[SetInteractReaction]: reaction: null");
                execute = false;
                return null;
            }
            VRMeeting.Interact.InteractReactionBase interactReaction = null;
            Debug.Log("[AltatroCustomSceneManager]:[SetInteractReaction]: type: " + reaction.interactType.ToString());
            switch (reaction.interactType)
            {
                case GarveRex.Models.InteractType.PlayVideo:
                case GarveRex.Models.InteractType.StopVideo:
                    execute = reaction.interactType == GarveRex.Models.InteractType.PlayVideo ? true : false;
                    UnityEngine.Video.VideoPlayer videoPlayer = reaction.interactType == GarveRex.Models.InteractType.PlayVideo ?
                        ((PlayVideo)reaction).videoPlayer : ((StopVideo)reaction).videoPlayer;
                    VRMeeting.Interact.InteractVideo interactVideo = GetOrAddReactionComponent<VRMeeting.Interact.InteractVideo>(videoPlayer.gameObject);
                    interactVideo.SetupSource(videoPlayer);
                    interactReaction = interactVideo;
                    break;
                case GarveRex.Models.InteractType.PlayAudio:
                case GarveRex.Models.InteractType.StopAudio:
                    execute = reaction.interactType == GarveRex.Models.InteractType.PlayAudio ? true : false;
                    AudioSource audioSource = reaction.interactType == GarveRex.Models.InteractType.PlayAudio ?
                        ((PlayAudio)reaction).audioSource : ((StopAudio)reaction).audioSource;
                    VRMeeting.Interact.InteractAudio interactAudio = GetOrAddReactionComponent<VRMeeting.Interact.InteractAudio>(audioSource.gameObject);
                    interactAudio.SetupSource(audioSource);
                    interactReaction = interactAudio;
                    break;
                case GarveRex.Models.InteractType.CreateWeb:
                case GarveRex.Models.InteractType.CloseWeb:
                    execute = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ? true : false;
                    GameObject webObj = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ?
                        ((CreateWeb)reaction).webObject : ((CloseWeb)reaction).webObject;
                    // Only CreateWeb supplies a URL; CloseWeb passes an empty string because
                    // closing needs no address.
                    string url = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ?
                        ((CreateWeb)reaction).url : "";
                    VRMeeting.Interact.InteractWeb interactWeb = GetOrAddReactionComponent<VRMeeting.Interact.InteractWeb>(webObj);
                    interactWeb.SetupSource(webObj, url);
                    interactReaction = interactWeb;
                    break;
                case GarveRex.Models.InteractType.ShowObject:
                case GarveRex.Models.InteractType.HideObject:
                    execute = reaction.interactType == GarveRex.Models.InteractType.ShowObject ? true : false;
                    GameObject source = reaction.interactType == GarveRex.Models.InteractType.ShowObject ? 
                        ((ShowObject)reaction).theObject : ((HideObject)reaction).theObject;
                    VRMeeting.Interact.InteractObject sreactObject = GetOrAddReactionComponent<VRMeeting.Interact.InteractObject>(source);
                    sreactObject.SetupSource(source);
                    interactReaction = sreactObject;
                    break;
                // PlayAnimatior passes both a default state and a play state to the component.
                case GarveRex.Models.InteractType.PlayAnimatior:
                    execute = true;
                    Animator animator = ((PlayAnimatior)reaction).animator;
                    string stateDefault = ((PlayAnimatior)reaction).stateDefault;
                    string statePlay = ((PlayAnimatior)reaction).statePlay;
                    VRMeeting.Interact.InteractAnimator interactAnimator = GetOrAddReactionComponent<VRMeeting.Interact.InteractAnimator>(animator.gameObject);
                    interactAnimator.SetupSource(animator, stateDefault, statePlay);
                    interactReaction = interactAnimator;
                    break;
                case GarveRex.Models.InteractType.StopAnimatior:
                    execute = false;
                    Animator animator2 = ((StopAnimatior)reaction).animator;
                    string stateDefault2 = ((StopAnimatior)reaction).stateDefault;
                    VRMeeting.Interact.InteractAnimator interactAnimator2 = GetOrAddReactionComponent<VRMeeting.Interact.InteractAnimator>(animator2.gameObject);
                    // StopAnimatior supplies only the default state, with an empty play state.
                    // Because both animator types resolve to the same component for the same
                    // animator, this call rewrites the source set by any earlier play reaction.
                    interactAnimator2.SetupSource(animator2, stateDefault2, "");
                    interactReaction = interactAnimator2;
                    break;
                default:
                    execute = false;
                    break;
            }
            return interactReaction;
        }

        /// <summary>
        /// Attaches streamed-model playback to an object that already carries
        /// PolygonStreamingModelData. It instantiates a stream controller prefab and a streaming
        /// model prefab as children, links the model to the controller, and copies every setting
        /// from the data onto them. If either prefab lacks its component, setup stops there and any
        /// child already created is left in place.
        /// </summary>
        private void OnAddPolygonStreamModel(AddPolygonStreamModel theEvent)
        {
            Debug.Log("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: go: null");
                return;
            }

            PolygonStreamingModelData polygonStreamingModelData = theEvent.theGameobject.GetComponent<PolygonStreamingModelData>();

            if(polygonStreamingModelData == null)
            {
                Debug.Log("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: data == null");
                return;
            }

            GameObject streamControllerGo = GameObject.Instantiate(VRMeeting.VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab, theEvent.theGameobject.transform);
            if(streamControllerGo == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: streamControllerGo == null");

                return;
            }

            StreamController streamController = streamControllerGo.GetComponent<StreamController>();
            if (streamController == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: streamController == null");

                return;
            }

            GameObject streamModelGo = GameObject.Instantiate(VRMeeting.VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab, theEvent.theGameobject.transform);
            if (streamModelGo == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: streamModelGo == null");

                return;
            }

            StreamingModel streamModel = streamModelGo.GetComponent<StreamingModel>();
            if (streamModel == null)
            {
                Debug.LogError("[AltatroCustomSceneManager]:[OnAddPolygonStreamModel]: streamModel == null");

                return;
            }

            // The model is linked to its sibling controller, so each placeholder gets its own
            // controller rather than a shared one.
            streamModel.streamController = streamController;
            streamModel.sourceUrl = polygonStreamingModelData.sourceURL;
            streamModel.normals = polygonStreamingModelData.normalOption;
            // qualityPriority is converted to int because the runtime options field is an integer.
            // An enum-backed setting therefore passes its underlying number.
            streamModel.StreamingRuntimeOptionsSettings.qualityPriority = (int)polygonStreamingModelData.qualityPriority;
            streamModel.lightProbeUsage = polygonStreamingModelData.lightProbeUsage;
            // Download and detail limits go into the controller's init options, while occlusion
            // culling, time slicing and rays per frame go into its MonoBehaviour configuration.
            // Everything is assigned here, before any frame has passed after instantiation.
            streamController.streamControllerInitOptions.TriangleBudget = polygonStreamingModelData.triangleBudget;
            streamController.streamControllerInitOptions.DistanceFactor = polygonStreamingModelData.distanceFactor;
            streamController.streamControllerInitOptions.CloseUpDistance = polygonStreamingModelData.closeUpDistance;
            streamController.streamControllerInitOptions.CloseUpDistanceFactor = polygonStreamingModelData.closeUpDistanceFactor;
            streamController.streamControllerInitOptions.DistanceTo = polygonStreamingModelData.distanceTo;
            streamController.streamControllerInitOptions.MaxDownloadSizeInMB = polygonStreamingModelData.maxDownloadSizeInMB;

            streamController.streamControllerInitOptions.MaximumQuality = polygonStreamingModelData.maximumQuality;
            streamController.streamControllerMonobehaviourConfiguration.occlusionCulling = polygonStreamingModelData.occlusionCulling;
            streamController.streamControllerMonobehaviourConfiguration.timeSlicing = polygonStreamingModelData.timeSlicing;
            streamController.streamControllerMonobehaviourConfiguration.raysPerFrame = polygonStreamingModelData.raysPerFrame;
        }
    }
}
