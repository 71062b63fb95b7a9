namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A row of the chat search's mixed results.</summary>
    public class MixedChat
    {
    }
}
