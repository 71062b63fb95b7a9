/*
 * Carries a PDF window's file as one read-only field; the device passes that file on to the
 * window's content setup.
 */
using VRMeeting.Events.UI;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    /// <summary>What a PDF window shows: the file.</summary>
    public class NORVATECPdfDataPackage
    {
        public readonly FileOpUiEvents.SingleFileData fileData;

        public NORVATECPdfDataPackage(FileOpUiEvents.SingleFileData fileData)
        {
            this.fileData = fileData;
        }
    }
}
