namespace VRMeeting.Table
{
    public static class TableRequestCallbackDef
    {
        /// <summary>The room's tables as the web service answers them (JSON).</summary>
        public delegate void GetTablesDataCallback(string inTablesData);
    }
}
