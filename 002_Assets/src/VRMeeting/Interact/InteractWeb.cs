using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>Opens the author's web object at its URL and closes it (a close reaction names no URL and keeps it).</summary>
    public class InteractWeb : InteractReactionBase
    {
        [SerializeField] private GameObject webObject;
        [SerializeField] private string url;

        public void SetupSource(GameObject webObj, string webUrl)
        {
            webObject = webObj;
            if (!string.IsNullOrEmpty(webUrl))
            {
                url = webUrl;
            }
        }

        public override void React(bool execute)
        {
            Debug.Log("[InteractWeb][React] " + id + ": " + execute + " " + url);
            webObject.SetActive(execute);
        }
    }
}
