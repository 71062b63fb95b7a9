/*
 * Collects the local user's recognized speech into a note while it records. Opening subscribes to
 * speech capture and announces this note's Uid as recording, closing announces the stop, and
 * StopRecognizing ends the subscription. The isRecognizing flag ties one subscription to one start
 * and one stop.
 */
using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Note;
using VRMeeting.Events.SpeechToText;
using VRMeeting.Menu;

namespace VRMeeting.Note
{
    /// <summary>
    /// A speech-to-text note window: while it is open and recognizing, the local user's recognized speech is added to
    /// its text. It keeps its offset to the camera rig while it follows the tablet.
    /// </summary>
    public class SpeechToTextNoteController : SubMenuController
    {
        [SerializeField]
        private Toggle privateToggle;

        [SerializeField]
        private TMP_Text contentText;

        public Vector3 offsetWithCameraRig;
        public bool canFollowGenie;
        private bool isRecognizing;

        public string Uid { get; set; }

        public string OwnerId { get; set; }

        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void SetAsPrivateSelected()
        {
            privateToggle.isOn = true;
        }

        public void Open(Action openCompleteCallback)
        {
            Open();
            // Set before subscribing so that StopRecognizing, which is guarded by this flag,
            // undoes exactly one subscription.
            isRecognizing = true;
            EventBus.StartListeningEvent<LocalSpeechToTextCaptureEvent>(OnLocalSpeechToTextCaptured);
            Debug.Log("[SpeechToTextNoteController][Open] " + Uid + " recognizing");
            EventBus.TriggerEvent(new NoteStartRecordingEvent(Uid));
            openCompleteCallback?.Invoke();
        }

        public override void Close(Action closeCompleteCallback)
        {
            EventBus.TriggerEvent(new NoteStopRecordingEvent()); // the note device stops this note's recognizing
            base.Close(closeCompleteCallback);
        }

        public void StopRecognizing()
        {
            // A second call, or one before Open, returns here without unsubscribing again.
            if (!isRecognizing)
            {
                return;
            }
            isRecognizing = false;
            EventBus.StopListeningEvent<LocalSpeechToTextCaptureEvent>(OnLocalSpeechToTextCaptured);
            Debug.Log("[SpeechToTextNoteController][StopRecognizing] " + Uid);
        }

        private void OnLocalSpeechToTextCaptured(LocalSpeechToTextCaptureEvent inData)
        {
            // Joins pieces with a space: from empty, "hello" gives "hello", and then "world" gives
            // "hello world".
            contentText.text = string.IsNullOrEmpty(contentText.text) ? inData.text : contentText.text + " " + inData.text;
        }

        private void LateUpdate()
        {
            // Only the position follows the rig and the rotation stays as it is. Running in
            // LateUpdate places the note after the frame's Update calls.
            if (canFollowGenie)
            {
                transform.position = VRSystem.instance.CameraRigRoot.transform.position + offsetWithCameraRig;
            }
        }
    }
}
