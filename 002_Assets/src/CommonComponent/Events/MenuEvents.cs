namespace CommonComponent.Events
{
    /// <summary>The pointer hovers a menu item.</summary>
    public class MenuHoverEvent
    {
    }
}
