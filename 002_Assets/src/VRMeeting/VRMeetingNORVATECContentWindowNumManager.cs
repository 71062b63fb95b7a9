using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.NORVATEC.UI.ContentWindow;

namespace VRMeeting
{
    /// <summary>
    /// Counts the content windows open in the scene: a user keeps at most so many private (unpublished) windows of a kind.
    /// </summary>
    public class VRMeetingNORVATECContentWindowNumManager : ManagerComponent<VRMeetingNORVATECContentWindowNumManager>
    {
        [SerializeField]
        private int privatePicNumberLimit = 5;
        [SerializeField]
        private int privatePdfNumberLimit = 5;

        public bool IsOverPrivatePicNumberLimit()
        {
            return GetPrivateWindowNumber("pic") >= privatePicNumberLimit;
        }

        public bool IsOverPrivatePdfNumberLimit()
        {
            return GetPrivateWindowNumber("pdf") >= privatePdfNumberLimit;
        }

        private static int GetPrivateWindowNumber(string inContentType)
        {
            return FindObjectsOfType<NORVATECContentWindowBaseController>().Count(w => w.ContentType == inContentType && !w.IsPublished);
        }
    }
}
