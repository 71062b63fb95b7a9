/*
 * Fills a people-around-you list with sample users and shows real head icons only for rows in
 * view. OnEnable subscribes to room join/leave events and builds ten sample relationships, which a
 * coroutine turns into list items one per frame. Each item's controller is stored in
 * peopleAroundYouControllerList, and that list is the shared state: the count shown by the view,
 * the visibility pass and the teardown in OnDisable all read it. The visibility pass runs 0.4
 * seconds after the list is built or after a scroll change, setting icon and collider per row from
 * the viewport helper's answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.NORVATEC.UI.Panel.PA;
using VRMeeting.SyncUiObj;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class PeopleAroundYouListController : MonoBehaviour
    {
        /// <summary>Where the sample users' head icons are fetched: the host their urls name, a setting that the start and the tests point at the backend's file host.</summary>
        public static string SampleHeadIconHost = "https://www.kasandbox.org/";

        [SerializeField] private PeopleAroundYouListView peopleAroundYouListView;
        
        [SerializeField] private PDSUGUIScrollBarBoxColliderSizeHelper peopleAroundYouListScrollBarBoxColliderSizeHelper;

        [SerializeField] private PDSUGUIViewportHelper peopleAroundYouPDSUGUIViewportHelper;
        
        /// <summary>
        /// Holds one controller per tracked item, unique by preferred username. It is emptied and
        /// its GameObjects destroyed in OnDisable.
        /// </summary>
        private List<AddressBookContactChooseItemController> peopleAroundYouControllerList = new List<AddressBookContactChooseItemController>(); 
        
        private IEnumerator generatePropleAroundYouListCoroutine;
        
        /// <summary>
        /// The handle is kept so that a new visibility pass can stop the pending one before
        /// starting.
        /// </summary>
        private IEnumerator determineVisibleItemCoroutine;

        /// <summary>
        /// Builds ten users cycling through the six image paths: item i uses image i % 6, so items
        /// 6 to 9 reuse the first four images. The display name is the path text after "avatars/"
        /// up to the first hyphen, with the index appended. The preferred username sampleuser_i
        /// differs for every item.
        /// </summary>
        private void GeneratePeopleAroundYouList()
        {
            List<FriendGraph.IUserRelationship> people = new List<FriendGraph.IUserRelationship>();
            string[] picURLs = new[]
            {
                "https://www.kasandbox.org/programming-images/avatars/leafers-ultimate.png",
                "https://www.kasandbox.org/programming-images/avatars/piceratops-ultimate.png",
                "https://www.kasandbox.org/programming-images/avatars/aqualine-ultimate.png",
                "https://www.kasandbox.org/programming-images/avatars/starky-ultimate.png",
                "https://www.kasandbox.org/programming-images/avatars/primosaur-ultimate.png",
                "https://www.kasandbox.org/programming-images/avatars/duskpin-ultimate.png"
            };

            for (int i = 0; i < 10; i++)
            {
                var peopleAroundYou = new FriendGraph.Model.UserRelationship();
                string userName = picURLs[i % picURLs.Length].Split("avatars/")[1].Split("-")[0];
                peopleAroundYou.Name = $"{userName} {i}";
                peopleAroundYou.PreferredUsername = $"sampleuser_{i}";
                // The icon url keeps the image's path but takes its host from SampleHeadIconHost.
                // The path's leading slash is dropped, so the host value must end with its own
                // slash.
                peopleAroundYou.HeadIconDataUrl = SampleHeadIconHost + new System.Uri(picURLs[i % picURLs.Length]).AbsolutePath.Substring(1);
                people.Add(peopleAroundYou);
            }

            // Reversed, so items are created from sampleuser_9 down to sampleuser_0.
            people.Reverse();
            
            generatePropleAroundYouListCoroutine = DoGeneratePeopleAroundYouCoroutine(people);
            StartCoroutine(generatePropleAroundYouListCoroutine);
        }


        /// <summary>
        /// Yields before each item, so one item is created per frame. The count, the visibility
        /// pass and the collider resize wait until the loop ends.
        /// </summary>
        private IEnumerator DoGeneratePeopleAroundYouCoroutine(List<FriendGraph.IUserRelationship> peoples)
        {
            for (int i = 0; i < peoples.Count; i++)
            {
                yield return null;
                GameObject addUserItem = peopleAroundYouListView.AddPeopleAroundYouItem(peoples[i]);
                if (addUserItem != null)
                {
                    addUserItem.name = peoples[i].Name;

                    // An item without this controller stays in the hierarchy but is not tracked,
                    // so it is not counted, gets no visibility pass and is not destroyed by
                    // ClearPeopleAroundYou.
                    AddressBookContactChooseItemController contactController = addUserItem.GetComponent<AddressBookContactChooseItemController>();
                    if (contactController != null)
                    {
                        contactController.SetUser(peoples[i], true, false);

                        //check if there is already same user and replace it with the new controller
                        bool foundSameUser = false;
                        // The loop does not stop at the first match: every slot with the same
                        // preferred username has its old item destroyed and takes the new
                        // controller.
                        for (int controllerIndex = 0; controllerIndex < peopleAroundYouControllerList.Count; controllerIndex++)
                        {
                            if ((peopleAroundYouControllerList[controllerIndex]).GetUserPreferredName() == peoples[i].PreferredUsername)
                            {
                                foundSameUser = true;
                                GameObject.Destroy(peopleAroundYouControllerList[controllerIndex].gameObject);
                                peopleAroundYouControllerList[controllerIndex] = contactController; 
                            }
                        }
                        if (!foundSameUser)
                        {
                            peopleAroundYouControllerList.Add(contactController);
                        }


                    }
                }
            }
            
            // Starts the visibility pass once all items exist, so every tracked row gets either
            // its head icon or the default one.
            DetermineItemsShouldShowIcon(1f);
            
            
            // The shown count is the number of tracked controllers, not the number of users passed
            // in.
            peopleAroundYouListView.RefreshPeopleAroundYouCount(peopleAroundYouControllerList.Count);
            // The scroll bar collider is resized only while its helper is active in the hierarchy.
            if (peopleAroundYouListScrollBarBoxColliderSizeHelper != null && peopleAroundYouListScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                peopleAroundYouListScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        /// <summary>
        /// These subscriptions are paired one for one with the unsubscriptions in OnDisable. Each
        /// enable rebuilds the sample list from scratch.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            
            GeneratePeopleAroundYouList();
        }

        /// <summary>
        /// Stops any pending visibility pass before destroying the items it would touch.
        /// </summary>
        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            CommonComponent.EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            
            StopDetermineShouldShowIconCoroutine();
            ClearPeopleAroundYou();
        }
        
        private void StopDetermineShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// Every call cancels the pending pass and starts a new one. During continuous scrolling
        /// the pass therefore runs only once, 0.4 seconds after the last call.
        /// </summary>
        public void DetermineItemsShouldShowIcon(float value)
        {
            StopDetermineShouldShowIconCoroutine();
            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
            StartCoroutine(determineVisibleItemCoroutine);
        }

        public void OnScrollValueChanged(float value)
        {
            // Scroll positions outside 0 to 1, such as overscroll, do not restart the pass.
            if (value > 1.0f || value < 0)
            {
                return;
            }
            
            DetermineItemsShouldShowIcon(value);
        }
        
        /// <summary>
        /// Visibility is read once per pass, so rows that come into view later wait for the next
        /// scroll change.
        /// </summary>
        private IEnumerator DetermineRowsShouldShowIconCoroutine()
        {
            yield return new WaitForSeconds(0.4f);
            for (int i = 0; i < peopleAroundYouControllerList.Count; i++)
            {
                // Items without a RectTransform keep their current icon and collider state.
                RectTransform itemRT = peopleAroundYouControllerList[i].GetComponent<RectTransform>();
                if (itemRT == null)
                {
                    continue;
                }

                if (peopleAroundYouPDSUGUIViewportHelper.IsItemVisible(itemRT))
                {
                    // Visible rows get the real icon and an enabled collider. The others fall back
                    // to the default icon with their collider switched off.
                    peopleAroundYouControllerList[i].DisplayHeadIcon();
                    peopleAroundYouControllerList[i].EnableCollider(true);
                }
                else
                {
                    peopleAroundYouControllerList[i].DisplayDefaultHeadIcon();
                    peopleAroundYouControllerList[i].EnableCollider(false);
                }
            }
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
        }

        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
        }
        
        /// <summary>
        /// Destroy takes effect at the end of the frame, but the list is emptied at once, so later
        /// code sees zero tracked items immediately.
        /// </summary>
        private void ClearPeopleAroundYou()
        {
            for (int i = 0; i < peopleAroundYouControllerList.Count; i++)
            {
                GameObject.Destroy(peopleAroundYouControllerList[i].gameObject);
            }
            peopleAroundYouControllerList.Clear();
        }
    }
}
