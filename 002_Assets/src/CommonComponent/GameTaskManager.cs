namespace CommonComponent
{
    /// <summary>
    /// Keeps the game tasks that run across frames (AddGameTask comes with the files that call it).
    /// </summary>
    public class GameTaskManager : ManagerComponent<GameTaskManager>
    {
    }
}
