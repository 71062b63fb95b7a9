/*
 * Owns the single speech-to-text note object for the local user and places it beside the main
 * menu. CreateNewNoteObj instantiates the note prefab on first use and reuses it afterward, gives
 * it a Uid when it has none, sets the owner, opens it and aligns it to the menu. The menu
 * transform arrives through a RetrieveMainMenuEvent received while this component is enabled.
 * CloseNote closes that same object and parks it far away, and both paths record its offset from
 * the camera rig and switch whether it follows.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Annotation;
using VRMeeting.Events.Note;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.VPersona;

namespace VRMeeting.Note
{
    public class NotesStackLayoutHandler : MonoBehaviour
    {
        /// <summary>
        /// Local pose relative to the menu transform: 0.2 units along the menu's negative Z axis,
        /// with no extra rotation.
        /// </summary>
        private Vector3 noteOnGeniePosOffset = new Vector3(0f, 0f, -0.2f);
        private Vector3 noteOnGenieRot = new Vector3(0f, 0f, 0f);

        public SpeechToTextNoteController NoteController
        {
            get
            {
                return noteController;
            }
        }

        private SpeechToTextNoteController noteController = null;

        private Transform genieMainMenuTrans = null;

        private void OnEnable()
        {
            Debug.Log("[NotesStackLayoutHandler][OnEnable][Enter]");
            EventBus.StartListeningEvent<RetrieveMainMenuEvent>(OnGetMainMenuTransform);

            Debug.Log("[NotesStackLayoutHandler][OnEnable][Leave]");
        }

        private void OnDisable()
        {
            Debug.Log("[NotesStackLayoutHandler][OnDisable][Enter]");
            EventBus.StopListeningEvent<RetrieveMainMenuEvent>(OnGetMainMenuTransform);

            Debug.Log("[NotesStackLayoutHandler][OnDisable][Leave]");
        }

        public void CreateNewNoteObj(CreateNoteMenuEvent inEvent)
        {
            Debug.Log("[NotesStackLayoutHandler][CreateNewNoteObj][Enter]");
            // The controller is created once from the prefab and kept, so later calls reopen the
            // same note object instead of spawning new ones.
            if (null == noteController)
            {
                GameObject tempGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.NotePrefabsCategory.textNotePrefab);
                if (null != tempGo)
                {
                    noteController = tempGo.GetComponent<SpeechToTextNoteController>();
                }
            }

            if (null != noteController)
            {
                MainMenuController mainMenuController = inEvent.alignmentTarget.GetComponent<MainMenuController>();
                if (null != mainMenuController)
                {
                    mainMenuController.AssignSubMenuInfo(noteController.gameObject, inEvent.targetEvent);
                }

                //No note data, so we create a new UID for this note.
                if (string.IsNullOrEmpty(noteController.Uid))
                {
                    var startTime = new DateTime(1970, 1, 1);
                    long unixTime = Convert.ToInt32((DateTime.UtcNow - startTime).TotalSeconds);
                    noteController.Uid = unixTime.ToString() + "_" + Time.frameCount;
                }

                //Set Owner Id
                noteController.OwnerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

                noteController.SetAsPrivateSelected();
                noteController.Open(null);
                AlignNoteOnGenie();
                // Taken after alignment, so the stored offset reflects the note's place beside the
                // menu relative to the camera rig.
                noteController.offsetWithCameraRig = noteController.transform.position - VRSystem.instance.CameraRigRoot.transform.position;
                noteController.canFollowGenie = true;
            }
            else
            {
                Debug.LogError("[NotesStackLayoutHandler][CreateNewNoteObj] Create note controller error");
            }
            Debug.Log("[NotesStackLayoutHandler][CreateNewNoteObj][Leave]");
        }
        

        public void CloseNote(GameObject inGo)
        {
            Debug.Log("[NotesStackLayoutHandler][CloseNote]");
            if (null != noteController)
            {
                noteController.transform.SetParent(null);
                noteController.offsetWithCameraRig = noteController.transform.position - VRSystem.instance.CameraRigRoot.transform.position;
                noteController.canFollowGenie = false;
                noteController.Close(null);

                // The offset was recorded before this move, so parking the object far away leaves
                // the stored camera-rig offset unchanged.
                noteController.transform.position = new Vector3(-10000f, -10000f, -10000f); // so it will follow next time.
            }
            else
            {
                Debug.LogError("[NotesStackLayoutHandler][CloseNote] Note controller is null");
            }
        }

        public void NoteStopRecording(NoteStopRecordingEvent inData)
        {
            if (null != noteController)
            {
                noteController.StopRecognizing();
            }
        }
        
        private void AlignNoteOnGenie()
        {
            if (null != noteController && null != genieMainMenuTrans)
            {
                // Parenting briefly lets the offset, rotation and 0.7 scale be set in the menu's
                // local space. SetParent(null) keeps the resulting world pose, so the note ends up
                // placed beside the menu without moving with it.
                noteController.transform.SetParent(genieMainMenuTrans);
                noteController.transform.localPosition = noteOnGeniePosOffset;
                noteController.transform.localRotation = Quaternion.Euler(noteOnGenieRot.x, noteOnGenieRot.y, noteOnGenieRot.z);
                noteController.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                noteController.transform.SetParent(null);
            }
            else
            {
                // Without a menu transform from an earlier RetrieveMainMenuEvent, the note opens
                // wherever it already was.
                Debug.LogError("[NotesStackLayoutHandler][AlignNoteOnGenie] The note controller or genie ref are null");
            }
        }
        
        private void ShowNoteOnLastClosePosRelatedToCameraRig()
        {
        }

        #region EventHandlers
        private void OnGetMainMenuTransform(RetrieveMainMenuEvent inData)
        {
            if (null != inData)
            {
                genieMainMenuTrans = inData.mainMenuTrans;
            }
        }
        #endregion

        public int TotalNumSelfNotes()
        {
            return 0;
        }
    }
}
