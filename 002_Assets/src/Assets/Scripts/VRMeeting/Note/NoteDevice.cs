/*
 * Turns a screen capture into a PNG note image and passes it on for saving, and forwards note menu
 * events to a NotesStackLayoutHandler. A ScreenCaptureEvent starts an asynchronous GPU readback
 * into native memory. Selfie captures then get a per-row mirror, and PNG encoding runs on a worker
 * thread, with the bytes and size kept in fields. A storage quota query decides between an error
 * dialog and a ScreenCaptureNoteSaveEvent, and a failed query is retried. Handlers are registered
 * in OnEnable and removed in OnDisable, and Awake makes sure the layout handler exists before any
 * note event arrives.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;

using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using VRMeeting.Loading;
using VRMeeting.Multiplayer;
using CommonComponent;
using UnityEngine.UI;
using VRMeeting.ScreenCapture;
using VRMeeting.Dialog;
using VRMeeting.Users;
using VRMeeting.Session;
using VRMeeting.Events.UI;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Note;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SpeechToText;
using VRMeeting.Menu;

namespace VRMeeting.Note
{
    /// <summary>
    /// Helper methods and utilities for saving annotations/notes to cloud.
    /// </summary>
    public class NoteDevice : MonoBehaviour
    {
        private static NoteDevice instance = null;
        /// <summary>
        /// Finds the first NoteDevice in the loaded scenes on first access and caches it; it
        /// returns null when none exists, so callers must check the result.
        /// </summary>
        public static NoteDevice Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = GameObject.FindObjectOfType<NoteDevice>();
                }

                return instance;
            }
        }

        public NotesStackLayoutHandler LayoutHandler;
        private string noteContent = string.Empty;

        //Screenshot
        private byte[] pngDataForUpload = null;
        /// <summary>
        /// Dimensions of the latest capture, stored right after pngDataForUpload is encoded so the
        /// save event carries a matching size and bytes.
        /// </summary>
        private int pngWidth;
        private int pngHeight;
        /// <summary>
        /// Counts failed quota queries: OnGetUploadedSizeFailed retries while this is below 5 and
        /// uploads without a check once it reaches 5.
        /// </summary>
        private int getStorageInfoFailedCount = 0;
        private Transform genieMainMenuTrans = null;
        /// <summary>
        /// Adds a NoteUploadHelper and, if none was assigned in the Inspector, a
        /// NotesStackLayoutHandler on the same object. The note handlers call LayoutHandler without
        /// a null check, so it must exist before the subscriptions made in OnEnable can deliver
        /// events.
        /// </summary>
        private void Awake()
        {
            this.gameObject.AddComponent<NoteUploadHelper>();

            if (null == LayoutHandler)
            {
                LayoutHandler = this.gameObject.AddComponent<NotesStackLayoutHandler>();
            }
        }

        private void OnEnable()
        {
            // Register event
            EventBus.StartListeningEvent<ScreenCaptureEvent>(OnScreenShotCapture);
            EventBus.StartListeningEvent<CreateNoteMenuEvent>(OnCreateNoteMenuTriggered);
            EventBus.StartListeningEvent<CloseNoteMenuEvent>(OnCloseNoteMenuTriggered);
            EventBus.StartListeningEvent<CloseCurrentNoteEvent>(OnCloseCurrentNoteTriggered);
            EventBus.StartListeningEvent<CloseMainMenuEvent>(OnCloseMainMenuTriggered);
            EventBus.StartListeningEvent<UpdatePublicNoteEvent>(OnUpdatePublicNoteDataTriggered);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPublicNoteEvent>(OnBeingReuqestToUpdatePublicNotes);
            EventBus.StartListeningEvent<NoteStartRecordingEvent>(OnOneNoteStartRecordingEvent);
            EventBus.StartListeningEvent<NoteStopRecordingEvent>(OnOneNoteStopRecordingEvent);
            EventBus.StartListeningEvent<SpecificNoteBeSelectedEvent>(OnSpecificNoteBeSelectedEvent);
            // The quit callback is registered at the NoteDevice priority, and OnDisable removes it
            // with the same priority and delegate so the removal matches.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.NoteDevice, OnNoteDeviceDestroyed);
        }

        private void OnDisable()
        {
            // Un-registers handlers during disable.
            EventBus.StopListeningEvent<ScreenCaptureEvent>(OnScreenShotCapture);
            EventBus.StopListeningEvent<CreateNoteMenuEvent>(OnCreateNoteMenuTriggered);
            EventBus.StopListeningEvent<CloseNoteMenuEvent>(OnCloseNoteMenuTriggered);
            EventBus.StopListeningEvent<CloseCurrentNoteEvent>(OnCloseCurrentNoteTriggered);
            EventBus.StopListeningEvent<CloseMainMenuEvent>(OnCloseMainMenuTriggered);
            EventBus.StopListeningEvent<UpdatePublicNoteEvent>(OnUpdatePublicNoteDataTriggered);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPublicNoteEvent>(OnBeingReuqestToUpdatePublicNotes);
            EventBus.StopListeningEvent<NoteStartRecordingEvent>(OnOneNoteStartRecordingEvent);
            EventBus.StopListeningEvent<NoteStopRecordingEvent>(OnOneNoteStopRecordingEvent);
            EventBus.StopListeningEvent<SpecificNoteBeSelectedEvent>(OnSpecificNoteBeSelectedEvent);
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.NoteDevice, OnNoteDeviceDestroyed);
        }

        /// <summary>
        /// The storage check starts only after the awaited encode has filled pngDataForUpload,
        /// because OnGetUploadedSizeSucceed reads its length.
        /// </summary>
        private async void OnScreenShotCapture(ScreenCaptureEvent screenCaptureEvent)
        {
            Debug.Log("[NoteDevice::OnScreenShotCapture]");
            await SetTextureAsync(screenCaptureEvent.renderTexture, screenCaptureEvent.screenCaptureMode);
            CheckStorageEnough();
        }

        private void OnLocalSpeechToTextCaptured(LocalSpeechToTextCaptureEvent speechToTextCaptureEvent)
        {
        }

        /// <summary>
        /// Schedules one parallel iteration per row, height iterations handed out in batches of 4
        /// rows; the caller must wait on the returned handle before touching pixelsData again.
        /// </summary>
        private JobHandle StartFlipJob(int width, int height, NativeArray<Color32> pixelsData)
        {
            FlipJob job = new FlipJob()
            {
                width = width,
                height = height,
                colors = pixelsData,
            };
            return job.Schedule(height, 4);
        }

        private async Task<byte[]> EncodeToPNGAsync(NativeArray<Color32> array, GraphicsFormat format, uint width, uint height)
        {
            // Encoding runs on a thread-pool thread so the frame is not blocked, and ToArray
            // copies the encoded bytes into a managed array before they are returned.
            return await Task.Run(() => ImageConversion.EncodeNativeArrayToPNG(array, format, width, height).ToArray());
        }

        public async Task SetTextureAsync(RenderTexture renderTexture, ScreenCaptureMode currentScreenCaptureMode)
        {
            Debug.Log("[NoteDevice::SetTextureAsync] Enter");
            int width = renderTexture.width;
            int height = renderTexture.height;
            GraphicsFormat graphicsFormat = renderTexture.graphicsFormat;

            // Persistent allocation because the buffer lives across several awaited frames. It
            // holds width*height pixels (for example, 1920x1080 gives 2,073,600 Color32 entries)
            // and is disposed at the end of this method.
            NativeArray<Color32> pixelsData = new NativeArray<Color32>(width * height, Allocator.Persistent);
            AsyncGPUReadbackRequest req = AsyncGPUReadback.RequestIntoNativeArray(ref pixelsData, renderTexture);
            // Yields once per frame until the GPU readback has filled pixelsData; the buffer must
            // not be read before done is true.
            while (!req.done)
            {
                await Task.Yield();
            }

            // Selfie captures are mirrored, so each row is reversed horizontally before encoding;
            // other modes are encoded exactly as read back.
            if (currentScreenCaptureMode == ScreenCaptureMode.SelfieMode)
            {
                JobHandle flipJobHandle = StartFlipJob(width, height, pixelsData);
                while (!flipJobHandle.IsCompleted)
                {
                    await Task.Yield();
                }
                // Complete is still called after IsCompleted so the job system releases its hold
                // on pixelsData before the main thread reads and disposes it.
                flipJobHandle.Complete();
            }

            Debug.Log("[NoteDevice::SetTextureAsync] Processing");
            // The render texture's own graphics format is passed so the encoder reads the pixel
            // bytes in the layout they were read back in.
            pngDataForUpload = await EncodeToPNGAsync(pixelsData, graphicsFormat, (uint)width, (uint)height);

            pngWidth = width;
            pngHeight = height;
            pixelsData.Dispose();
            Debug.Log("[NoteDevice::SetTextureAsync] Exit");
        }

        /// <summary>
        /// Asks the web service for current usage and limit. The answer arrives at
        /// OnGetUploadedSizeSucceed or OnGetUploadedSizeFailed, and a failure can call back into
        /// this method.
        /// </summary>
        private void CheckStorageEnough()
        {
            VrMeetingWebServiceHelper clsVrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            clsVrMeetingWebServiceHelper.GetUploadedSize(OnGetUploadedSizeSucceed, OnGetUploadedSizeFailed);
        }

        private void OnGetUploadedSizeSucceed(GetUploadedSizeResponseData inData)
        {
            Debug.Log("[NoteDevice::OnGetUploadedSizeSucceed] UploadedSize: " + inData.UploadedSize + " Bytes = " + (inData.UploadedSize / 1024f / 1024f) + " MB");
            Debug.Log("[NoteDevice::OnGetUploadedSizeSucceed] SizeLimit: " + inData.SizeLimit + " Bytes = " + (inData.SizeLimit / 1024f / 1024f) + " MB");
            Debug.Log("[NoteDevice::OnGetUploadedSizeSucceed] pngDataForUpload.Length: " + pngDataForUpload.Length + " Bytes = " + (pngDataForUpload.Length / 1024f / 1024f) + " MB");

            // Refuses the upload when existing usage plus this PNG would pass the limit. For
            // example, 990 MB used plus a 12 MB image against a 1000 MB limit gives 1002 MB, which
            // shows the dialog.
            if (inData.UploadedSize + pngDataForUpload.Length > inData.SizeLimit)
            {
                Debug.Log("[NoteDevice::OnGetUploadedSizeSucceed] Storage not enough.");
                string msgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Lite";
                // Chooses the message by limit tier: below 1 GiB keeps the Lite key, from 1 GiB to
                // under 5 GiB uses Pro, and 5 GiB or more uses Enterprise. A 10 GiB limit passes
                // both checks and ends on Enterprise. The 1L and 5L keep the math in long, since 5
                // * 1024^3 would overflow int.
                if (inData.SizeLimit >= 1L * 1024 * 1024 * 1024)
                {
                    msgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Pro";
                }
                if (inData.SizeLimit >= 5L * 1024 * 1024 * 1024)
                {
                    msgL10nKey = "STRING_MessageMenu_Message_exceed_storage_limitation_Enterprise";
                }

                Debug.Log("[OnGetUploadedSizeSucceed] tempMsgL10nKey : " + msgL10nKey);

                // The dialog only reports the problem: confirming just logs, and no save event is
                // raised for this capture.
                VRMeetingDialogManager.instance.OpenDialog(
                    "DialogOptionOk",
                    VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.AltatroConfirm,
                    "STRING_MessageMenu_Title_exceed_storage_limitation",
                    msgL10nKey,
                    "STRING_MessageMenu_Btn_OK",
                    "",
                    () =>
                    {
                        Debug.Log("[NoteDevice::OnErrorDialogConfirmed]");
                    },
                    null);
            }
            else
            {
                UploadImageToServer();
            }

        }

        private void OnGetUploadedSizeFailed(string errorMessage)
        {
            Debug.LogError("[NoteDevice::OnGetUploadedSizeFailed]");
            getStorageInfoFailedCount++;
            // Retries at once with no delay: failures 1 to 4 query again, and the fifth skips the
            // check and uploads.
            if (getStorageInfoFailedCount < 5)
            {
                Debug.LogError("[NoteDevice::OnGetUploadedSizeFailed] Retry count: " + getStorageInfoFailedCount);
                CheckStorageEnough();
            }
            else
            {
                Debug.LogError("[NoteDevice::OnGetUploadedSizeFailed] Give up! Directly try uploading.");
                UploadImageToServer();
            }
        }

        private void UploadImageToServer()
        {
            Debug.Log("[NoteDevice::UploadImageToServer]");
            bool isPublished = false;
            // The note is placed at this object's position with its rotation turned 180 degrees
            // about the Y axis. Because isPublished is false, the save event is raised as
            // unpublished.
            Vector3 tempRotEuler = this.transform.rotation.eulerAngles + new Vector3(0f, 180f, 0f);
            EventBus.TriggerEvent(new ScreenCaptureNoteSaveEvent(pngDataForUpload, pngWidth, pngHeight, isPublished, this.transform.position, Quaternion.Euler(tempRotEuler)));
        }

        /// <summary>
        /// Creating, closing and stopping a recording are all delegated to LayoutHandler, which
        /// keeps a single note object.
        /// </summary>
        private void OnCreateNoteMenuTriggered(CreateNoteMenuEvent inData) {
            LayoutHandler.CreateNewNoteObj(inData);
        }
        
        private void GetPersonalNoteDataRequestError(string inStr)
        {
            Debug.LogError("[NoteDevice][GetPersonalNoteDataRequestError] Error : " + inStr);
        }
        
        private void OnCloseNoteMenuTriggered(CloseNoteMenuEvent inData)
        {
            // Ignores close requests with no target object. CloseNote does not read its argument,
            // so this path and OnCloseCurrentNoteTriggered close the same single note.
            if (inData == null || null == inData.targetGo)
            {
                Debug.LogError("Input data is null, no note will be closed.");
                return;
            }
            LayoutHandler.CloseNote(inData.targetGo);
        }

        private void OnCloseCurrentNoteTriggered(CloseCurrentNoteEvent inData)
        {
            LayoutHandler.CloseNote(null);
        }

        private void OnCloseMainMenuTriggered(CloseMainMenuEvent inData)
        {
        }

        private void OnUpdatePublicNoteDataTriggered(UpdatePublicNoteEvent inData)
        {
        }

        private void OnSavePublicNoteStateComplete()
        {
            VRMeetingMultiplayerManager.instance.SendPublicNoteMessage();
        }

        private void OnBeingReuqestToUpdatePublicNotes(VRMeetingMultiplayerPublicNoteEvent inData)
        {
            User requestUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(inData.senderPlayerId);
            if (null != requestUser)
            {
                if (null == requestUser.Profile)
                {
                    return;
                }
            }
        }

        private void OnGetNoteStateResult(RequestRoomDataEvent inData)
        {
        }

        private void OnGetNoteStateResultError(string inData)
        {
            Debug.LogError("[OnGetNoteStateResultError] ret: " + inData);
        }

        private void OnOneNoteStartRecordingEvent(NoteStartRecordingEvent inExcptNote)
        {
        }

        private void OnOneNoteStopRecordingEvent(NoteStopRecordingEvent inData)
        {
            LayoutHandler.NoteStopRecording(inData);
        }

        private void OnSpecificNoteBeSelectedEvent(SpecificNoteBeSelectedEvent inData)
        {
        }

        private void OnNoteDeviceDestroyed()
        {
        }

        private void OnGetMainMenuTransform(RetrieveMainMenuEvent inData)
        {
            if (null != inData)
            {
                genieMainMenuTrans = inData.mainMenuTrans;
            }
        }

        /// <summary>
        /// Burst-compiled job that mirrors each row of pixels horizontally.
        /// </summary>
        [BurstCompile]
        private struct FlipJob : IJobParallelFor
        {
            /// <summary>
            /// Execute(h) writes every index in row h rather than only index h, so the per-index
            /// parallel restriction has to be lifted. Rows never overlap, so iterations never touch
            /// each other's pixels.
            /// </summary>
            [NativeDisableParallelForRestriction]
            public NativeArray<Color32> colors;
            public int width;
            public int height;

            public void Execute(int h)
            {
                int start_left = h * width;
                // Swaps pixels from both ends toward the middle of the row. For width 5 it swaps
                // (0,4) and (1,3) and leaves index 2 in place; for width 4 it swaps (0,3) and
                // (1,2).
                for (int left = 0, right = width - 1; left < right; left++, right--)
                {
                    int i = start_left + left, j = start_left + right;
                    Color ci = colors[i];
                    colors[i] = colors[j];
                    colors[j] = (Color32)ci;
                }
            }
        }
    }
}
