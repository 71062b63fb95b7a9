namespace VRMeeting
{
    /// <summary>
    /// Strings for the log: private values (ids, names, URLs) shown only by their first characters.
    /// </summary>
    public static class SyncStringUtils
    {
        public static string GetHideString(this string value, int showLength = 1)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= showLength)
            {
                return value;
            }
            return value.Substring(0, showLength) + new string('*', value.Length - showLength);
        }
    }
}
