using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// The toast that stays while the meeting is transcribed (VR only); once the transcription stops it says so and
    /// goes a few seconds later.
    /// </summary>
    public class TranscribeToastController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private float stoppedShowSeconds = 3f;

        public void StopTranscribe()
        {
            Debug.Log("[TranscribeToastController][StopTranscribe]");
            messageText.text = LanguageManager.Instance.GetTextValue("STRING_Transcribe_Notify_Stopped");
            Destroy(gameObject, stoppedShowSeconds);
        }
    }
}
