using CommonComponent;

namespace VRMeeting
{
    /// <summary>
    /// The numbers of content windows published in the room, by kind: PPT, movie, and web page or virtual desktop.
    /// </summary>
    public class VRMeetingNORVATECContentWindowNumManager : ManagerComponent<VRMeetingNORVATECContentWindowNumManager>
    {
        private int publishedPptWindowNumber;
        private int publishedMovWindowNumber;
        private int publishedWpVdWindowNumber;

        public int GetPublishedPptWindowNumber()
        {
            return publishedPptWindowNumber;
        }

        public int GetPublishedMovWindowNumber()
        {
            return publishedMovWindowNumber;
        }

        public int GetPublishedWpVdWindowNumber()
        {
            return publishedWpVdWindowNumber;
        }
    }
}
