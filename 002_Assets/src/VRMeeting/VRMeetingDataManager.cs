/*
 * Owns one each of the users, session, saved-data and IP data objects, created with the component
 * and never replaced, and reads text files from StreamingAssets. Other code reaches these through
 * the static instance set in Awake.
 */
using System.IO;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// The app's data: users, the current session and the user's saved data; loads text configs from StreamingAssets.
    /// </summary>
    public class VRMeetingDataManager : MonoBehaviour
    {
        public static VRMeetingDataManager instance;

        public UsersData UsersData { get; } = new UsersData();

        public SessionData SessionData { get; } = new SessionData();

        public PersonalSavedData PersonalSavedData { get; } = new PersonalSavedData();

        public IPData IPData { get; } = new IPData();

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void LoadStreamingAssetsTextConfig(string fileName, CallbackDefs.StringDelegate onLoaded)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            // The caller is not told that the file is missing: a warning is logged and the
            // callback gets an empty string, so an empty result means either an empty file or no
            // file. In both cases the callback runs before the method returns.
            if (!File.Exists(path))
            {
                Debug.LogWarning("[VRMeetingDataManager][LoadStreamingAssetsTextConfig] not found: " + path);
                onLoaded(string.Empty);
                return;
            }
            onLoaded(File.ReadAllText(path));
        }
    }
}
