namespace VRMeeting
{
    /// <summary>Strings as the logs may show them: user names, ids and urls hidden but for their first characters.</summary>
    public static class SyncStringUtils
    {
        public static string GetHideString(this string value, int visibleLength = 3)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= visibleLength)
            {
                return value;
            }
            return value.Substring(0, visibleLength) + new string('*', value.Length - visibleLength);
        }
    }
}
