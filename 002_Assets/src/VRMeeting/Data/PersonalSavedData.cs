using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// What the user's device keeps between runs (its entries come with the files that read them), saved to the server
    /// as the user's data.
    /// </summary>
    public class PersonalSavedData
    {
        public SavedData CurrentData { get; } = new SavedData();

        public TotalSavedData TotalData { get; } = new TotalSavedData();

        /// <summary>Saves the user's data on the server; onComplete hears whether it was kept.</summary>
        public void SaveDataToServer(Action<bool> onComplete)
        {
            ServerData data = new ServerData { userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id, currentData = CurrentData, totalData = TotalData };
            new VrMeetingWebServiceHelper().SavePersonalDataRequest(data, answer => onComplete(true), error => onComplete(false));
        }

        [Serializable]
        public class ServerData
        {
            public string userId;

            public SavedData currentData;

            public TotalSavedData totalData;
        }

        [Serializable]
        public class SavedData
        {
            public SettingData setting = new SettingData();

            public ProgressData progress = new ProgressData();

            public void Reset()
            {
                setting = new SettingData();
                progress = new ProgressData();
            }
        }

        /// <summary>
        /// What holds for every account on the device: the minimap enters rooms without asking; the tutorials, the legal
        /// information and the upload hint the user went through.
        /// </summary>
        [Serializable]
        public class TotalSavedData
        {
            public bool MapSkipConfirmDialog;

            public bool SurvivalGuideTutorialPassed;

            public bool SurvivalGuideTutorialForPersonalSpacePassed;

            public bool AgreeLegalInformation;

            public bool ClosedUploadFileHint;
        }

        /// <summary>The user's choices: tutorials always shown, demo mode.</summary>
        [Serializable]
        public class SettingData
        {
            public bool alwaysShowTutorial;

            public bool demoMode;
        }

        /// <summary>The tutorials the user has been through.</summary>
        [Serializable]
        public class ProgressData
        {
            public bool progressInMeetingTablet;
        }
    }
}
