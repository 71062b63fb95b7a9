using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Events.Note
{
    public class CreateNoteMenuEvent
    {
        public readonly GeneiButtonPressEvent targetEvent;
        public readonly Transform alignmentTarget;

        public CreateNoteMenuEvent(GeneiButtonPressEvent targetEvent, Transform alignmentTarget)
        {
            this.targetEvent = targetEvent;
            this.alignmentTarget = alignmentTarget;
        }
    }

    public class CloseCurrentNoteEvent
    {
        public CloseCurrentNoteEvent() { }
    }
}
