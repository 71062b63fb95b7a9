namespace VRMeeting
{
    /// <summary>
    /// Log helpers for personal data: a string is shown by its first and last character only.
    /// </summary>
    public static class SyncStringUtils
    {
        public static string GetHideString(string inStr)
        {
            if (string.IsNullOrEmpty(inStr))
            {
                return inStr;
            }
            if (inStr.Length <= 2)
            {
                return new string('*', inStr.Length);
            }
            return inStr[0] + new string('*', inStr.Length - 2) + inStr[inStr.Length - 1];
        }
    }
}
