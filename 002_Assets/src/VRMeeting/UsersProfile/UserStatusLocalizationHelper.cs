/*
 * Maps a UserStatus to the key that UserStatusItemController looks up in LanguageManager.
 */
using VRMeeting.Users;

namespace VRMeeting.UsersProfile
{
    /// <summary>The language-file key of each user status's name.</summary>
    public static class UserStatusLocalizationHelper
    {
        public static string GetStatusString(UserStatus status)
        {
            switch (status)
            {
                case UserStatus.Online:
                    return "STRING_AddressBook_Filter_Online";
                case UserStatus.Busy:
                    return "STRING_UserProfile_Status_Busy";
                case UserStatus.BeRightBack:
                    return "STRING_BtnHint_SyncMenu_Brb";
                case UserStatus.DoNotDisturb:
                    return "STRING_SettingsMenu_Privacy_DoNotDisturb";
                // Offline falls to this branch, and so does any status not listed above.
                default:
                    return "STRING_AddressBook_UserProfile_Status_Offline";
            }
        }
    }
}
