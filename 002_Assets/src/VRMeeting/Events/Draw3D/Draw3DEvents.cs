using UnityEngine;

namespace VRMeeting.Events.Draw3D
{
    /// <summary>A 3D drawing stroke starts being drawn.</summary>
    public class StartDrawingEvent
    {
        public readonly GameObject stroke;

        public StartDrawingEvent(GameObject stroke)
        {
            this.stroke = stroke;
        }
    }

    /// <summary>A 3D drawing stroke is finished.</summary>
    public class StopDrawingEvent
    {
        public readonly GameObject stroke;

        public StopDrawingEvent(GameObject stroke)
        {
            this.stroke = stroke;
        }
    }

    /// <summary>The 3D drawing menu closes.</summary>
    public class CloseDrawMenuEvent
    {
    }
}
