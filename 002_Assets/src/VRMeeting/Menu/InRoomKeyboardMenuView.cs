namespace VRMeeting.Menu
{
    /// <summary>
    /// The in-room keyboard's frame: holds the keyboard menu while the user types in a room.
    /// </summary>
    public class InRoomKeyboardMenuView : MenuView
    {
    }
}
