/*
 * Loads models set in the inspector at chosen scene locations and then announces each one as a
 * shared model. Each button starts a coroutine that places a loading board, raises an open-model
 * event, waits, and then raises a multiplayer play event with a new id. In-room error handling
 * runs only while this component is enabled.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

public class TestDownloadModel : MonoBehaviour
{
    /// <summary>
    /// Used as the debug local player id in Start and as the owner of every shared-model event.
    /// </summary>
    const string ownerId = "0bb7a5a7-934a-47c9-8959-ce5624a41565";

    /// <summary>
    /// One model entry. Its location gives the loading board's position and the model's position
    /// and rotation.
    /// </summary>
    [Serializable]
    public class ModelItem
    {
        public string fileId = string.Empty;
        public string url = string.Empty;
        public Transform location;
        public bool isOriginalModel = true;
        /// <summary>
        /// Not serialized, so it starts false. It is set only after the sharing event has been
        /// raised.
        /// </summary>
        [NonSerialized]
        public bool isLoaded = false;
    }

    [SerializeField] ModelItem[] modelItems = new ModelItem[0];

    /// <summary>
    /// Incremented before each share, so the first shared model gets 1 and the next gets 2.
    /// </summary>
    int id = 0;

    // Start is called before the first frame update
    void Start()
    {
        ModelViewingDevice.SetDebugLocalPlayerID(ownerId);
        ModelViewingDevice.SetDebugLocalPlayerName("T.S.");
    }

    private void OnEnable()
    {
        //let VRMeetingErrorHandlingManager not shutdown app
        VRMeetingErrorHandlingManager.instance.StartInRoomErrorHandling();
    }

    private void OnDisable()
    {
        VRMeetingErrorHandlingManager.instance.StopInRoomErrorHandling();
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator DownloadModel(ModelItem item)
    {
        // show loading text
        GameObject modelLoadBoard = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.modelLoadingMenuPrefab);
        if (null != modelLoadBoard)
        {
            ModelLoadingBoardMenuController ctrl = modelLoadBoard.GetComponent<ModelLoadingBoardMenuController>();
            // The board is placed one menu height below the anchor. With an anchor at y=1.5 and a
            // menu height of 0.5, the board's floor is at y=1.0.
            ctrl.SetFloorPosition(new Vector3(item.location.position.x, item.location.position.y - ModelLoadingBoardMenuView.MenuHeight, item.location.position.z));
        }

        //load model
        Open3DModelFileEvent fe = new Open3DModelFileEvent(item.fileId, "7e1selx042k4l08xsqfq1waw505k8mznbywdcj7xs22zvltu7n", null, item.location.position, long.MaxValue, modelLoadBoard);
        EventBus.TriggerEvent(fe);

        // The sharing event goes out 1.5 seconds after the open request.
        yield return new WaitForSeconds(1.5f);

        // The platform suffix is stripped only from ids ending in .ab, checked case-insensitively.
        // Other ids are shared unchanged.
        string assetId = item.fileId;
        // remove final platform suffix
        if (assetId.ToLower().EndsWith(".ab"))
            ModelViewingDevice.RemoveAssetbundlePlatformSuffix(ref assetId);

        //sharing
        ++id;
        VRMeetingMultiplayerPlay3DModelEvent theEvent = new VRMeetingMultiplayerPlay3DModelEvent(ownerId, assetId, "7e1selx042k4l08xsqfq1waw505k8mznbywdcj7xs22zvltu7n", string.Empty, item.isOriginalModel, null, false,
                    item.location.position, item.location.rotation, Vector3.one, null, null, item.url, string.Empty,
                    true, false, false, 456L, "DownloadModelTester", long.MaxValue, id);
        
        EventBus.TriggerEvent(theEvent);

        item.isLoaded = true;

        yield return null;
    }

    private void OnGUI()
    {
        for (int i = 0; i < modelItems.Length; i++)
        {
            ModelItem item = modelItems[i];

            string buttonText = "Download " + item.fileId;
            // Rows are 80 pixels apart, so item 2 is drawn at y=170.
            if (GUI.Button(new Rect(10, 10 + 80 * i, 300, 50), buttonText))
            {
                // Each press starts its own coroutine, so pressing twice runs two downloads of the
                // same item.
                StartCoroutine(DownloadModel(item));
            }
        }

        string dumpstatus = "Dump Status";
        GUI.Button(new Rect(350, 10, 300, 50), dumpstatus);

        if (GUI.Button(new Rect(350, 170, 300, 50), "Stop All My Sharing"))
        {
            EventBus.TriggerEvent(new StopAllMySharingEvent(false));
        }
    }
}
