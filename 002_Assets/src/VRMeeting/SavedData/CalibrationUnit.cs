/*
 * Picks one of two measurement systems: metric or imperial.
 */
namespace VRMeeting.SavedData
{
    public enum CalibrationUnit
    {
        Metric,
        Imperial
    }
}
