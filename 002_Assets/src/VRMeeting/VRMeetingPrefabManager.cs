using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The prefabs the app instantiates, by category (each category's prefabs come with the files that reach them).
    /// </summary>
    public class VRMeetingPrefabManager : MonoBehaviour
    {
        public static VRMeetingPrefabManager instance;

        [SerializeField]
        private CommonPrefabs commonPrefab = new CommonPrefabs();

        [SerializeField]
        private NotePrefabs notePrefabsCategory = new NotePrefabs();

        public CommonPrefabs CommonPrefab
        {
            get { return commonPrefab; }
        }

        public NotePrefabs NotePrefabsCategory
        {
            get { return notePrefabsCategory; }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        [Serializable]
        public class CommonPrefabs
        {
            [SerializeField]
            private CommonMenuPrefabs menuPrefabsCategory = new CommonMenuPrefabs();

            public CommonMenuPrefabs MenuPrefabsCategory
            {
                get { return menuPrefabsCategory; }
            }
        }

        [Serializable]
        public class CommonMenuPrefabs
        {
            public GameObject docSelectMenu;
        }

        [Serializable]
        public class NotePrefabs
        {
            public GameObject textNotePrefab;
        }
    }
}
