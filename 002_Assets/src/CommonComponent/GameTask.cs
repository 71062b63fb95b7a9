using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// A task that runs across frames on its own object under the GameTaskManager; it ends when it informs completion.
    /// </summary>
    public class GameTask : MonoBehaviour
    {
        public virtual void InformTaskComplete()
        {
            Destroy(gameObject);
        }
    }
}
