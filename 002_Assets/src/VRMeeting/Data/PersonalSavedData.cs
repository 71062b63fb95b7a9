namespace VRMeeting.Data
{
    /// <summary>
    /// What the user's device keeps between runs (its entries come with the files that read them).
    /// </summary>
    public class PersonalSavedData
    {
    }
}
