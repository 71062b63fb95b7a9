/*
 * Turns each captured note picture raised on the event bus into a note upload request. The PNG
 * bytes become Base64 text, sent with the size and the published flag. The service's answer is
 * only logged: on success, the storage used and its limit.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.ScreenCapture;

namespace VRMeeting.Note
{
    /// <summary>
    /// Saves captured pictures as the user's notes: the PNG of each ScreenCaptureNoteSaveEvent goes to the web
    /// service's note storage.
    /// </summary>
    public class NoteUploadHelper : MonoBehaviour
    {
        private void OnEnable()
        {
            EventBus.StartListeningEvent<ScreenCaptureNoteSaveEvent>(OnScreenCaptureNoteSave);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ScreenCaptureNoteSaveEvent>(OnScreenCaptureNoteSave);
        }

        private void OnScreenCaptureNoteSave(ScreenCaptureNoteSaveEvent inData)
        {
            Debug.Log("[NoteUploadHelper][OnScreenCaptureNoteSave] " + inData.width + "x" + inData.height + ", " + inData.pngData.Length + " bytes");
            // Base64 makes the text a third larger than the bytes: 300 PNG bytes become 400
            // characters.
            NoteRequestData requestData = new NoteRequestData
            {
                Png = Convert.ToBase64String(inData.pngData),
                Width = inData.width,
                Height = inData.height,
                IsPublished = inData.isPublished
            };
            // A new helper is made for every capture, and nothing here waits for or retries an
            // upload.
            new VrMeetingWebServiceHelper().UploadNoteImage(requestData, OnUploadSucceed, OnUploadFailed);
        }

        private void OnUploadSucceed(GetUploadedSizeResponseData inData)
        {
            Debug.Log("[NoteUploadHelper][OnUploadSucceed] UploadedSize: " + inData.UploadedSize + " of " + inData.SizeLimit + " Bytes");
        }

        private void OnUploadFailed(string errorMessage)
        {
            Debug.LogError("[NoteUploadHelper][OnUploadFailed] " + errorMessage);
        }
    }
}
