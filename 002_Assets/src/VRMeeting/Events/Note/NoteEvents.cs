/*
 * Event payloads for notes: creating a note menu from a button press aligned to a transform,
 * closing the current note or a given menu, refreshing public notes, starting and stopping a
 * recording, and signalling a note selection. Most carry no data; the recording start carries only
 * a uid string.
 */
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Events.Note
{
    public class CreateNoteMenuEvent
    {
        /// <summary>
        /// The press that asked for the menu is passed on whole.
        /// </summary>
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

    public class CloseNoteMenuEvent
    {
        public readonly GameObject targetGo;

        public CloseNoteMenuEvent(GameObject targetGo)
        {
            this.targetGo = targetGo;
        }
    }

    public class UpdatePublicNoteEvent
    {
        public UpdatePublicNoteEvent() { }
    }

    public class NoteStartRecordingEvent
    {
        public readonly string uid;

        public NoteStartRecordingEvent(string uid)
        {
            this.uid = uid;
        }
    }

    public class NoteStopRecordingEvent
    {
        public NoteStopRecordingEvent() { }
    }

    public class SpecificNoteBeSelectedEvent
    {
        public SpecificNoteBeSelectedEvent() { }
    }
}
