using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// What the user's device keeps between runs (its entries come with the files that read them).
    /// </summary>
    public class PersonalSavedData
    {
        public SavedData CurrentData { get; } = new SavedData();

        public TotalSavedData TotalData { get; } = new TotalSavedData();

        [Serializable]
        public class SavedData
        {
            public SettingData setting = new SettingData();

            public ProgressData progress = new ProgressData();
        }

        /// <summary>What holds for every account on the device: the minimap enters rooms without asking.</summary>
        [Serializable]
        public class TotalSavedData
        {
            public bool MapSkipConfirmDialog;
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
