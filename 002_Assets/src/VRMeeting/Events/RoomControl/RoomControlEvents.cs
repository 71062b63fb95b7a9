/*
 * Room-control events: a big-screen state change, hot-spot play or stop, and empty signals for
 * screen content, hot-spot images, an HLS movie's end and a file-share overwrite.
 */
namespace VRMeeting.Events.RoomControl
{
    public class BigScreenStateChangeEvent
    {
        /// <summary>
        /// Held as the enum's int value in declaration order: Idle 0, Sharing 1, Waiting 2.
        /// </summary>
        public readonly int stateToTransit;

        public BigScreenStateChangeEvent(BigScreenState stateToTransit)
        {
            this.stateToTransit = (int)stateToTransit;
        }
    }

    public class HotSpotPlayStopEvent
    {
        public readonly bool toPlay;

        public HotSpotPlayStopEvent(bool toPlay)
        {
            this.toPlay = toPlay;
        }
    }

    public class ScreenContentInteractFinishedEvent
    {
    }

    public class DuplicateHotSpotImgEvent
    {
    }

    public class ReturnHotSpotImgEvent
    {
    }

    public class MovieHlsFinishEvent
    {
    }

    public class FileShareOverwrittenEvent
    {
    }
}
