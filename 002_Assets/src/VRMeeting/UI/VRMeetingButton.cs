using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VRMeeting.UI
{
    /// <summary>
    /// A 3D button of the meeting's menus, drawn with the mesh its menu gives: a hand's press (or a pointer's click) raises OnPressedEvent.
    /// </summary>
    public class VRMeetingButton : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent OnPressedEvent = new UnityEvent();

        public void SetMesh(Mesh mesh)
        {
            GetComponent<MeshFilter>().sharedMesh = mesh;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            OnPressedEvent.Invoke();
        }
    }
}
