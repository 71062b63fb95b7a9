/*
 * Events of the screen capture tool. Creating and destroying the tool and its spawned object are
 * each an empty signal. A taken picture travels as the render texture plus the capture mode. A PNG
 * ready to be saved as a note travels with its pixel size, published flag and world pose.
 */
using UnityEngine;
using VRMeeting.ScreenCapture;

namespace VRMeeting.Events.ScreenCapture
{
    public class CreateScreenCaptureToolEvent
    {
        public CreateScreenCaptureToolEvent() { }
    }

    public class DestroyScreenCaptureToolEvent
    {
        public DestroyScreenCaptureToolEvent() { }
    }

    public class ScreenCaptureObjectSpawnEvent
    {
        public ScreenCaptureObjectSpawnEvent() { }
    }

    public class ScreenCaptureObjectDestroyEvent
    {
        public ScreenCaptureObjectDestroyEvent() { }
    }

    /// <summary>A picture taken: what the capture camera rendered.</summary>
    public class ScreenCaptureEvent
    {
        public readonly RenderTexture renderTexture;
        public readonly ScreenCaptureMode screenCaptureMode;

        public ScreenCaptureEvent(RenderTexture renderTexture, ScreenCaptureMode screenCaptureMode)
        {
            this.renderTexture = renderTexture;
            this.screenCaptureMode = screenCaptureMode;
        }
    }

    /// <summary>A captured picture, as PNG, to be saved as a note at this pose.</summary>
    public class ScreenCaptureNoteSaveEvent
    {
        /// <summary>
        /// Width and height travel beside the encoded bytes, so the size is known without decoding
        /// the PNG.
        /// </summary>
        public readonly byte[] pngData;
        public readonly int width;
        public readonly int height;
        public readonly bool isPublished;
        public readonly Vector3 position;
        public readonly Quaternion rotation;

        public ScreenCaptureNoteSaveEvent(byte[] pngData, int width, int height, bool isPublished, Vector3 position, Quaternion rotation)
        {
            this.pngData = pngData;
            this.width = width;
            this.height = height;
            this.isPublished = isPublished;
            this.position = position;
            this.rotation = rotation;
        }
    }
}
