/*
 * Request and reply events for listing the objects placed in the room. Each Retrieve event is an
 * empty request for one source: content windows, shared models, whiteboards, drawn lines or
 * annotations. Replies are Return events derived from one base that holds a list of
 * PlacedObjectInfo, with one subclass per kind. Removing a shared model and destroying the list
 * panel are also carried here.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Events.PlacedObjects
{
    /// <summary>Asks the content windows (documents, videos, images, web browsers) for their placed objects.</summary>
    public class RetrieveContentWindowPlacedInfosEvent
    {
    }

    public class RetrieveSharedModelPlacedInfosEvent
    {
    }

    public class RetrieveWhiteboardPlacedInfosEvent
    {
    }

    public class RetrieveDrawlinePlacedInfosEvent
    {
    }

    public class RetrieveAnnotationPlacedInfosEvent
    {
    }

    /// <summary>The placed objects of one kind (every Return*PlacedInfosEvent carries the kind's whole list).</summary>
    public abstract class ReturnPlacedInfosEvent
    {
        /// <summary>
        /// The list is stored by reference; only the subclass type tells a receiver which kind of
        /// object it holds.
        /// </summary>
        public readonly List<PlacedObjectInfo> infos;

        protected ReturnPlacedInfosEvent(List<PlacedObjectInfo> infos)
        {
            this.infos = infos;
        }
    }

    /// <summary>
    /// Documents, videos, images and web browsers have their own return types, but they share the
    /// single content-window request.
    /// </summary>
    public class ReturnDocumentPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnDocumentPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnVideoPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnVideoPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnSharedModelPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnSharedModelPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnImagePlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnImagePlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnWebBrowserPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnWebBrowserPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnWhiteboardPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnWhiteboardPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnDrawlinePlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnDrawlinePlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    public class ReturnAnnotationPlacedInfosEvent : ReturnPlacedInfosEvent
    {
        public ReturnAnnotationPlacedInfosEvent(List<PlacedObjectInfo> infos) : base(infos) { }
    }

    /// <summary>Takes a shared model off the room (the placed-objects panel removes it).</summary>
    public class RemoveSharedModelEvent
    {
        public readonly GameObject model;

        public RemoveSharedModelEvent(GameObject model)
        {
            this.model = model;
        }
    }

    /// <summary>
    /// Carries no data; receiving the type alone is the signal.
    /// </summary>
    public class DestroyPlacedObjectsListPanelEvent
    {
    }
}
