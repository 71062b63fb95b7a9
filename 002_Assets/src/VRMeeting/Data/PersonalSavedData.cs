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

        /// <summary>What the user went through over all runs: the tutorials, the legal information, the upload hint.</summary>
        [Serializable]
        public class TotalSavedData
        {
            public bool SurvivalGuideTutorialPassed;

            public bool SurvivalGuideTutorialForPersonalSpacePassed;

            public bool AgreeLegalInformation;

            public bool ClosedUploadFileHint;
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
