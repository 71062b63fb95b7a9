using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    /// <summary>Keeps a scroll bar's box collider (what the hand's ray hits) the size of the bar.</summary>
    public class PDSUGUIScrollBarBoxColliderSizeHelper : MonoBehaviour
    {
        [SerializeField] private RectTransform scrollBarRect;

        [SerializeField] private BoxCollider boxCollider;

        public void UpdateBoxColliderSize()
        {
            if (scrollBarRect != null && boxCollider != null)
            {
                Rect rect = scrollBarRect.rect;
                boxCollider.size = new Vector3(rect.width, rect.height, boxCollider.size.z);
            }
        }
    }
}
