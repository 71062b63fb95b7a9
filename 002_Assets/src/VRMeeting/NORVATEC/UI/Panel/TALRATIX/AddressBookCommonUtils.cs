/*
 * Null-checked setters shared by the address book views, so an unassigned serialized reference is
 * skipped instead of being used.
 */
using TMPro;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The address book views' null-safe setters.</summary>
    public static class AddressBookCommonUtils
    {
        public static void SetGameObjectActive(GameObject obj, bool value)
        {
            // SetActive is called only when the state actually differs.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        public static void SetText(TMP_Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }
    }
}
