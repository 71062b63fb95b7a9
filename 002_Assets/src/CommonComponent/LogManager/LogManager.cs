using UnityEngine;

namespace CommonComponent.LogManager
{
    /// <summary>
    /// The app's log: uploads it and reports how the upload ended (LogUploadedStatusEvent).
    /// </summary>
    public class LogManager : MonoBehaviour
    {
        public enum UploadLogErrorCode
        {
            Success,
            Failed
        }
    }
}
