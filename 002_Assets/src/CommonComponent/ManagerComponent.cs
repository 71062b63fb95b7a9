/*
 * Gives each manager type T one static Instance. The first object's Awake sets it, a scene search
 * fills it if it is read earlier, and that object's OnDestroy clears it.
 */
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Base of the app's managers: one instance in the scene, reached through Instance.
    /// </summary>
    public class ManagerComponent<T> : MonoBehaviour where T : ManagerComponent<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // FindObjectOfType returns null when the scene holds no active T, so Instance
                    // can be null.
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            // A later copy destroys its whole GameObject, not just this component, leaving the
            // first instance in place.
            if (instance != null && instance != this)
            {
                Debug.LogWarning("[ManagerComponent][Awake] second " + typeof(T).Name + " destroyed");
                Destroy(gameObject);
                return;
            }
            instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
