using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Keeps the game tasks that run across frames, each on its own object under the manager.
    /// </summary>
    public class GameTaskManager : ManagerComponent<GameTaskManager>
    {
        public T AddGameTask<T>() where T : GameTask
        {
            GameObject taskObj = new GameObject(typeof(T).Name);
            taskObj.transform.SetParent(transform, false);
            return taskObj.AddComponent<T>();
        }
    }
}
