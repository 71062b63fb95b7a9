using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.NORVATEC.UI.ContentWindow;

namespace VRMeeting
{
    /// <summary>
    /// Counts the content windows open in the scene: a user keeps at most so many private (unpublished) windows of a kind;
    /// the published ones are counted by kind: PPT, movie, and web page or virtual desktop.
    /// </summary>
    public class VRMeetingNORVATECContentWindowNumManager : ManagerComponent<VRMeetingNORVATECContentWindowNumManager>
    {
        [SerializeField]
        private int privatePicNumberLimit = 5;
        [SerializeField]
        private int privatePdfNumberLimit = 5;

        public bool IsOverPrivatePicNumberLimit()
        {
            return GetWindowNumber("pic", false) >= privatePicNumberLimit;
        }

        public bool IsOverPrivatePdfNumberLimit()
        {
            return GetWindowNumber("pdf", false) >= privatePdfNumberLimit;
        }

        public int GetPublishedPptWindowNumber()
        {
            return GetWindowNumber("ppt", true);
        }

        public int GetPublishedMovWindowNumber()
        {
            return GetWindowNumber("mov", true);
        }

        public int GetPublishedWpVdWindowNumber()
        {
            return GetWindowNumber("web", true);
        }

        private static int GetWindowNumber(string inContentType, bool inPublished)
        {
            return FindObjectsOfType<NORVATECContentWindowBaseController>().Count(w => w.ContentType == inContentType && w.IsPublished == inPublished);
        }
    }
}
