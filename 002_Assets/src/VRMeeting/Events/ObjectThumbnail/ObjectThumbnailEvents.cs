/*
 * Two events that each carry a list of objects able to capture a thumbnail: one asks for their
 * thumbnails to be made, the other for them to be disposed. Each holds the caller's list by
 * reference.
 */
using System.Collections.Generic;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Events.ObjectThumbnail
{
    public class GenerateObjectThumbnailsEvent
    {
        public readonly List<IThumbnailCapturable> thumbnailCapturables;

        public GenerateObjectThumbnailsEvent(List<IThumbnailCapturable> thumbnailCapturables)
        {
            this.thumbnailCapturables = thumbnailCapturables;
        }
    }

    public class DisposeObjectThumbnailsEvent
    {
        public readonly List<IThumbnailCapturable> thumbnailCapturables;

        public DisposeObjectThumbnailsEvent(List<IThumbnailCapturable> thumbnailCapturables)
        {
            this.thumbnailCapturables = thumbnailCapturables;
        }
    }
}
