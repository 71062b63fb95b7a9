using System;
using CommonComponent;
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

    /// <summary>A hand's pointer entered or left an annotation (a published one or not).</summary>
    public class AnnotationHoverEvent
    {
        public readonly Hand hand;
        public readonly bool enter;
        public readonly bool isPublished;

        public AnnotationHoverEvent(Hand hand, bool enter, bool isPublished)
        {
            this.hand = hand;
            this.enter = enter;
            this.isPublished = isPublished;
        }
    }
}
