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
        private InMeetingPrefabs inMeetingPrefab = new InMeetingPrefabs();

        public CommonPrefabs CommonPrefab
        {
            get { return commonPrefab; }
        }

        public InMeetingPrefabs InMeetingPrefab
        {
            get { return inMeetingPrefab; }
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

            [SerializeField]
            private CommonTBDPrefabs tbdPrefabsCategory = new CommonTBDPrefabs();

            public CommonMenuPrefabs MenuPrefabsCategory
            {
                get { return menuPrefabsCategory; }
            }

            public CommonTBDPrefabs TBDPrefabsCategory
            {
                get { return tbdPrefabsCategory; }
            }
        }

        [Serializable]
        public class CommonMenuPrefabs
        {
            public GameObject docSelectMenu;
        }

        [Serializable]
        public class CommonTBDPrefabs
        {
            public GameObject streamControllerPrefab;
            public GameObject streamModelPrefab;
            public GameObject modelLoadingMenuPrefab;
        }

        [Serializable]
        public class InMeetingPrefabs
        {
            [SerializeField]
            private InMeetingAltatroRelatedPrefabs altatrorelatedPrefabsCategory = new InMeetingAltatroRelatedPrefabs();

            public InMeetingAltatroRelatedPrefabs AltatrorelatedPrefabsCategory
            {
                get { return altatrorelatedPrefabsCategory; }
            }
        }

        [Serializable]
        public class InMeetingAltatroRelatedPrefabs
        {
            public GameObject altatroBulletinTemplate;
            public GameObject altatroDecoWallTemplate;
        }
    }
}
