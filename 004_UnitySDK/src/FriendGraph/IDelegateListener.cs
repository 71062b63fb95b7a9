namespace FriendGraph
{
    /// <summary>
    /// Marks a listener that FriendGraphManager keeps in its delegate table.
    /// </summary>
    public interface IDelegateListener
    {
    }
}
