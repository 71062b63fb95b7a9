using System;
using UnityEngine;

namespace VRMeeting.Events.Annotation
{
    public class ShowEmptyAnnotationEvent
    {
        public readonly Transform parent;
        public readonly Action onDestroyCallback;

        public ShowEmptyAnnotationEvent(Transform parent, Action onDestroyCallback)
        {
            this.parent = parent;
            this.onDestroyCallback = onDestroyCallback;
        }
    }

    public class CloseCurrentAnnotationEvent
    {
        public CloseCurrentAnnotationEvent() { }
    }

    /// <summary>The annotation's speech-to-text recording started.</summary>
    public class AnnotationStartRecordingEvent
    {
    }

    /// <summary>The annotation's speech-to-text recording stopped.</summary>
    public class AnnotationStopRecordingEvent
    {
    }
}
