using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>The viewport of a scrolled UGUI list, for the rows that ask whether they are in view.</summary>
    public class PDSUGUIViewportHelper : MonoBehaviour
    {
        [SerializeField] private RectTransform viewport;

        /// <summary>Whether any part of the item's rectangle lies inside the viewport's.</summary>
        public bool IsItemVisible(RectTransform item)
        {
            Rect itemRect = item.rect;
            Vector3 min = viewport.InverseTransformPoint(item.localToWorldMatrix.MultiplyPoint3x4(new Vector3(itemRect.xMin, itemRect.yMin, 0f)));
            Vector3 max = viewport.InverseTransformPoint(item.localToWorldMatrix.MultiplyPoint3x4(new Vector3(itemRect.xMax, itemRect.yMax, 0f)));
            Rect view = viewport.rect;
            return Mathf.Max(min.x, max.x) >= view.xMin && Mathf.Min(min.x, max.x) <= view.xMax
                && Mathf.Max(min.y, max.y) >= view.yMin && Mathf.Min(min.y, max.y) <= view.yMax;
        }
    }
}
