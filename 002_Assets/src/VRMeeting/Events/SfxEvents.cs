using UnityEngine;

namespace VRMeeting.Events
{
    /// <summary>A content monitor starts unfolding.</summary>
    public class MonitorOpenStartEvent
    {
        public readonly GameObject monitor;

        public MonitorOpenStartEvent(GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    /// <summary>A content monitor starts closing.</summary>
    public class MonitorCloseStartEvent
    {
        public readonly GameObject monitor;

        public MonitorCloseStartEvent(GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    /// <summary>A web-view monitor starts unfolding.</summary>
    public class WebViewMonitorOpenStartEvent
    {
        public readonly GameObject monitor;

        public WebViewMonitorOpenStartEvent(GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    /// <summary>A web-view monitor starts closing.</summary>
    public class WebViewMonitorCloseStartEvent
    {
        public readonly GameObject monitor;

        public WebViewMonitorCloseStartEvent(GameObject monitor)
        {
            this.monitor = monitor;
        }
    }

    /// <summary>The room's lights change to dark or to light.</summary>
    public class ChangeRoomAppearanceEvent
    {
        public enum ChangeDirection
        {
            toDark,
            toLight
        }

        public readonly ChangeDirection changeDirection;

        public ChangeRoomAppearanceEvent(ChangeDirection changeDirection)
        {
            this.changeDirection = changeDirection;
        }
    }

    /// <summary>A tool's option menu of the personal space opens (its sound effect).</summary>
    public class NORVATECOpenToolOptionMenuSeEvent
    {
    }

    /// <summary>A tool's option menu of the personal space closes (its sound effect).</summary>
    public class NORVATECCloseToolOptionMenuSeEvent
    {
    }

    /// <summary>An interactable object of the room is hovered (its sound effect).</summary>
    public class AltatroInteractableObjHoverSeEvent
    {
    }

    /// <summary>The agenda opens (its sound).</summary>
    public class AltatroAgendaOpenSoundEvent
    {
    }

    /// <summary>The agenda hides (its sound).</summary>
    public class AltatroAgendaHideSoundEvent
    {
    }

    /// <summary>The debug panel's test of the sound effects.</summary>
    public class DebugAudioSfxEvent
    {
    }
}
