/*
 * Drives the note mode of the controller models from button and hover events. Clicks on the two
 * note buttons are counted, and hover enter and exit events are counted per hand only while that
 * count is above zero. Each counted hover event updates that hand's note-mode status, and
 * releasing the last note button clears the hover counts and switches note mode off.
 */
using UnityEngine;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using CommonComponent;

namespace VRMeeting.Note
{
    public class NoteDeviceControllerModelHelper : MonoBehaviour
    {
        private int rightHoverCount;
        private int leftHoverCount;
        /// <summary>
        /// Number of note buttons currently clicked: a click increments it and an unclick
        /// decrements it.
        /// </summary>
        private int noteModeCount;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
            EventBus.StartListeningEvent<AnnotationHoverEvent>(OnAnnotationHover);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<GeneiButtonPressEvent>(OnGeneiButtonPress);
            EventBus.StopListeningEvent<AnnotationHoverEvent>(OnAnnotationHover);
        }

        private void OnGeneiButtonPress(GeneiButtonPressEvent geneiButtonPressEvent)
        {
            string buttonId = geneiButtonPressEvent.buttonId;
            if (buttonId == "BtnPersonalNote" || buttonId == "BtnTeamNote")
            {
                if (geneiButtonPressEvent.btnState == BtnState.Clicked)
                {
                    noteModeCount++;
                }
                else if (geneiButtonPressEvent.btnState == BtnState.Unclicked)
                {
                    noteModeCount--;
                    // Only the release of the last clicked note button clears the hover counts and
                    // turns note mode off. Clicking both buttons and then unclicking one leaves
                    // the count at 1 and changes nothing.
                    if (noteModeCount == 0)
                    {
                        rightHoverCount = 0;
                        leftHoverCount = 0;
                        VRMeetingControllerModelManager.instance.SwitchModelMode(ControllerModel.Mode.Note, false);
                    }
                }
            }
        }
        
        private void OnAnnotationHover(AnnotationHoverEvent evt)
        {
            if (noteModeCount > 0)
            {
                bool isRight = evt.hand == Hand.RIGHT;
                if (evt.enter)
                {
                    if (isRight)
                    {
                        rightHoverCount++;
                    }
                    else
                    {
                        leftHoverCount++;
                    }
                }
                else
                {
                    if (isRight)
                    {
                        // Clamped at zero so an exit with no matching enter, or one arriving after
                        // a reset, cannot drive the count negative.
                        rightHoverCount = Mathf.Max(0, rightHoverCount - 1);
                    }
                    else
                    {
                        leftHoverCount = Mathf.Max(0, leftHoverCount - 1);
                    }
                }

                // A hand reports hovering while it has more enters than exits and the annotation
                // is unpublished. For example, two right-hand enters and one exit leave a count of
                // 1, which still reports hovering.
                bool hovering = (isRight ? rightHoverCount : leftHoverCount) > 0 && !evt.isPublished;
                VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRight, ControllerModel.Mode.Note, hovering);
            }
        }
    }
}
