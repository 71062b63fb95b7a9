using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>The viewport of a scrolled UGUI list, for the rows that ask whether they are in view.</summary>
    public class PDSUGUIViewportHelper : MonoBehaviour
    {
        [SerializeField] private RectTransform viewport;

        private readonly Vector3[] viewportCorners = new Vector3[4];
        private readonly Vector3[] itemCorners = new Vector3[4];

        /// <summary>Whether any part of the item lies inside the viewport.</summary>
        public bool IsItemVisible(RectTransform item)
        {
            viewport.GetWorldCorners(viewportCorners);
            item.GetWorldCorners(itemCorners);
            return itemCorners[0].x < viewportCorners[2].x && itemCorners[2].x > viewportCorners[0].x
                && itemCorners[0].y < viewportCorners[2].y && itemCorners[2].y > viewportCorners[0].y;
        }
    }
}
