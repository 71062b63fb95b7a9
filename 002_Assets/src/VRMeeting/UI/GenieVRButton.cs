using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using VRMeeting.Menu;

namespace VRMeeting.UI
{
    /// <summary>
    /// The pressable part of a tablet button: a hand's press goes to the button's controller above it
    /// (its state and event) and to OnPressedEvent.
    /// </summary>
    public class GenieVRButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private MeshFilter meshFilter;

        public UnityEvent OnPressedEvent = new UnityEvent();

        public void SetMesh(Mesh mesh)
        {
            meshFilter.sharedMesh = mesh;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            ContentButtonController controller = GetComponentInParent<ContentButtonController>(false);
            if (null != controller)
            {
                InputInfo info = new InputInfo
                {
                    LeftControl = new ControllerInfo { controlManager = VRSystem.instance.LeftControllerManager },
                    RightControl = new ControllerInfo { controlManager = VRSystem.instance.RightControllerManager }
                };
                controller.OnButtonPressed(Hand.RIGHT, info);
            }
            OnPressedEvent.Invoke();
        }
    }
}
