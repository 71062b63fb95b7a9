/*
 * Answers thumbnail events for lists of capturable objects. Generating replaces each object's
 * texture with a new square one of thumbnailSize pixels, and disposing destroys it and clears the
 * reference. Each object therefore holds at most one texture made here.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ObjectThumbnail;

namespace VRMeeting.ObjectThumbnail
{
    /// <summary>
    /// Takes the thumbnails of objects (a square picture from a camera in front of each; nothing is drawn here, so the
    /// pictures are blank) and disposes of them.
    /// </summary>
    public class ObjectThumbnailManager : MonoBehaviour
    {
        /// <summary>
        /// Side in pixels: 128 gives a 128 by 128 texture.
        /// </summary>
        [SerializeField]
        private int thumbnailSize = 128;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<GenerateObjectThumbnailsEvent>(OnGenerateObjectThumbnails);
            EventBus.StartListeningEvent<DisposeObjectThumbnailsEvent>(OnDisposeObjectThumbnails);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<GenerateObjectThumbnailsEvent>(OnGenerateObjectThumbnails);
            EventBus.StopListeningEvent<DisposeObjectThumbnailsEvent>(OnDisposeObjectThumbnails);
        }

        private void OnGenerateObjectThumbnails(GenerateObjectThumbnailsEvent theEvent)
        {
            Debug.Log("[ObjectThumbnailManager][OnGenerateObjectThumbnails] " + theEvent.thumbnailCapturables.Count);
            foreach (IThumbnailCapturable capturable in theEvent.thumbnailCapturables)
            {
                // A texture is a native resource that the garbage collector does not free, so the
                // old one is destroyed before it is replaced.
                if (null != capturable.Thumbnail)
                {
                    Destroy(capturable.Thumbnail);
                }
                capturable.Thumbnail = new Texture2D(thumbnailSize, thumbnailSize);
            }
        }

        private void OnDisposeObjectThumbnails(DisposeObjectThumbnailsEvent theEvent)
        {
            foreach (IThumbnailCapturable capturable in theEvent.thumbnailCapturables)
            {
                // Objects that have no texture are skipped, and the reference is cleared after
                // destroying, so disposing twice is harmless.
                if (null != capturable.Thumbnail)
                {
                    Destroy(capturable.Thumbnail);
                    capturable.Thumbnail = null;
                }
            }
        }
    }
}
