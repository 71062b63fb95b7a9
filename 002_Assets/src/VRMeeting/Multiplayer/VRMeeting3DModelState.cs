/*
 * Holds a shared 3D model's record in the form Unity's JsonUtility serializes. The public fields
 * are exactly what ToJsonString writes and FromJson reads back. FromJson overwrites the fields of
 * an existing instance, so a record is read by creating a state with the parameterless constructor
 * and then filling it from the record's data string.
 */
using System;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// A shared 3D model as the room's content keeps it (JSON): the file, who shares it, where it is placed and its state.
    /// </summary>
    [Serializable]
    public class VRMeeting3DModelState
    {
        public string ownerId;
        public string fileName;
        public string underFolder;
        public string objectName;
        public bool isOriginalModel;
        public FileOpUiEvents.FileBlobInfoData blobData;
        public Vector3 modelInitPosition;
        public long lastWriteTimeStamp;
        public bool isLocked;
        public bool isAutoRotating;
        public long createTimeStamp;
        public string ownerName;

        /// <summary>
        /// Needed for that read path, which creates the state empty and then fills it with
        /// FromJson.
        /// </summary>
        public VRMeeting3DModelState()
        {
        }

        public VRMeeting3DModelState(string ownerId, string fileName, string underFolder, string objectName, bool isOriginalModel, FileOpUiEvents.FileBlobInfoData blobData,
            Vector3 modelInitPosition, long lastWriteTimeStamp, bool isLocked, bool isAutoRotating, long createTimeStamp, string ownerName)
        {
            this.ownerId = ownerId;
            this.fileName = fileName;
            this.underFolder = underFolder;
            this.objectName = objectName;
            this.isOriginalModel = isOriginalModel;
            this.blobData = blobData;
            this.modelInitPosition = modelInitPosition;
            this.lastWriteTimeStamp = lastWriteTimeStamp;
            this.isLocked = isLocked;
            this.isAutoRotating = isAutoRotating;
            this.createTimeStamp = createTimeStamp;
            this.ownerName = ownerName;
        }

        /// <summary>
        /// Returns the blobData field itself, so changes through either name show in both.
        /// </summary>
        public FileOpUiEvents.FileBlobInfoData AssetBundleBlobInfo
        {
            get { return blobData; }
        }

        public void FromJson(string json)
        {
            // Fields absent from the JSON keep their current values instead of being reset to
            // defaults.
            JsonUtility.FromJsonOverwrite(json, this);
        }

        public string ToJsonString()
        {
            // Vector3 and the nested blob data serialize as JSON objects, because both are
            // serializable types.
            return JsonUtility.ToJson(this);
        }
    }
}
