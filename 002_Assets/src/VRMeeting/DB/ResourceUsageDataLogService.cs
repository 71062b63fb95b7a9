namespace VRMeeting.DB
{
    /// <summary>
    /// The log of resource usage kept for the OMC metrics service; which of its servers the app reports to.
    /// </summary>
    public class ResourceUsageDataLogService
    {
        public enum ResourceUsageServerConfig
        {
            none,
            stg_global,
            prd_global,
            prd_trial_global,
            stg_china,
            prd_china,
            prd_trial_china,
        }
    }
}
