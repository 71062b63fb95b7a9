/*
 * Keeps one of three author-supplied looks of a button visible as the pointer acts: entering shows
 * hover, pressing shows pressed and releasing shows normal. All three objects must be set, in the
 * inspector or through SetupInteractBtn, before any pointer event, since ShowButton touches each
 * one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VRMeeting.Altatro.CustomScene
{
    /// <summary>Shows the author's normal, hover or pressed look of a custom scene's button as the pointer moves and presses.</summary>
    public class AltatroCustomSceneInteractButtonUiHelper : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] protected GameObject normalButton;
        [SerializeField] protected GameObject hoverButton;
        [SerializeField] protected GameObject pressedButton;

        public void SetupInteractBtn(GameObject normal, GameObject hover, GameObject pressed)
        {
            normalButton = normal;
            hoverButton = hover;
            pressedButton = pressed;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowButton(hoverButton);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            ShowButton(pressedButton);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ShowButton(normalButton);
        }

        /// <summary>
        /// Activates only the object equal to shown; passing null, or any other object, hides all
        /// three.
        /// </summary>
        protected void ShowButton(GameObject shown)
        {
            normalButton.SetActive(normalButton == shown);
            hoverButton.SetActive(hoverButton == shown);
            pressedButton.SetActive(pressedButton == shown);
        }
    }
}
