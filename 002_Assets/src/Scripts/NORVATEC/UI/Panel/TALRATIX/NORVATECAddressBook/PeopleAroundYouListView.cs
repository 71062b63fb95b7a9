/*
 * Holds the UI parts of the people-around-you section: a root to show or hide it, a header with a
 * count, and a list root into which item prefabs are instantiated. The controller creates items
 * through AddPeopleAroundYouItem and reports the final count through RefreshPeopleAroundYouCount.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NORVATEC.UI.Panel.PA;
using VRMeeting.SyncUiObj;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class PeopleAroundYouListView: MonoBehaviour
    {
        [SerializeField] private GameObject peopleAroundYouUiRoot;
        
        [SerializeField] private TextMeshProUGUI peopleAroundYouText;

        [SerializeField] private GameObject peopleAroundYouListRoot;

        [SerializeField] private GameObject userContactItemPrefab;
        
        [SerializeField] private GameObject noPeopleAroundYouIcon;
        
        public void EnablePeopleAroundYouUi(bool show)
        {
            SetGameObjectActive(peopleAroundYouUiRoot, show);
        }

        public void RefreshPeopleAroundYouCount(int count)
        {
            // The localized header is a format pattern with the count as argument 0, and
            // peopleAroundYouText is used without a null check. A count of zero or below shows the
            // no-people icon.
            peopleAroundYouText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PeopleAroundYou_Title"), count);
            SetGameObjectActive(noPeopleAroundYouIcon, count <= 0);
        }

        public GameObject AddPeopleAroundYouItem(FriendGraph.IUser user)
        {
            // The copy is parented under the list root and activated whatever the prefab's own
            // active flag. The caller names it and binds the user.
            GameObject addUserItem = GameObject.Instantiate(userContactItemPrefab, peopleAroundYouListRoot.transform);
            SetGameObjectActive(addUserItem, true);
            return addUserItem;
        }
        
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
