/*
 * Holds inspector-assigned prefab references grouped into nested serializable classes, which the
 * inspector shows as categories. The groups are common (with menu and TBD sub-groups), menu,
 * in-meeting (with menu, button, panel and Altatro-related sub-groups) and note. Every group is
 * created in its field initializer, so the getters never return null, though the GameObject fields
 * inside may still be unassigned. Other code reaches them through the static instance, for example
 * instance.InMeetingPrefab.PanelPrefabsCategory.panelPrefab.
 */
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

        /// <summary>
        /// Unity serializes by field name, and several field names differ from their getters
        /// (commonPrefab against CommonPrefab, inMeetingPrefab against InMeetingPrefab). Renaming a
        /// field therefore drops the values set in the scene unless a FormerlySerializedAs
        /// attribute carries them over.
        /// </summary>
        [SerializeField]
        private CommonPrefabs commonPrefab = new CommonPrefabs();

        [SerializeField]
        private MenuPrefabs menuPrefabsCategory = new MenuPrefabs();

        [SerializeField]
        private InMeetingPrefabs inMeetingPrefab = new InMeetingPrefabs();

        [SerializeField]
        private NotePrefabs notePrefabsCategory = new NotePrefabs();

        /// <summary>
        /// Getter only: callers cannot replace a group, but they can change the public fields of
        /// the leaf groups it leads to.
        /// </summary>
        public CommonPrefabs CommonPrefab
        {
            get { return commonPrefab; }
        }

        public MenuPrefabs MenuPrefabsCategory
        {
            get { return menuPrefabsCategory; }
        }

        public InMeetingPrefabs InMeetingPrefab
        {
            get { return inMeetingPrefab; }
        }

        public NotePrefabs NotePrefabsCategory
        {
            get { return notePrefabsCategory; }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The static is cleared only while it still refers to this object, so a manager that has
        /// already replaced it stays reachable.
        /// </summary>
        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// The branch groups keep private serialized fields behind getters, while the leaf groups
        /// below expose public GameObject fields directly; Unity serializes both the same way.
        /// </summary>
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

        /// <summary>
        /// In the leaf groups, a field is null until it is assigned in the inspector, and passing
        /// an unassigned one to Instantiate throws.
        /// </summary>
        [Serializable]
        public class CommonMenuPrefabs
        {
            public GameObject docSelectMenu;

            public GameObject modelMenuPrefab;
        }

        /// <summary>The tablet's parts and the menus it opens in itself.</summary>
        [Serializable]
        public class MenuPrefabs
        {
            public GameObject genieDefaultContentPrefab;

            public GameObject genieTabletMeshPrefab;

            public GameObject bigScreenMirrorMenuPrefab;

            public GameObject webViewMirrorMenuPrefab;

            public GameObject requestWindowControlUiPrefab;
        }

        /// <summary>
        /// Four sub-groups, each created eagerly in the same way as those of CommonPrefabs.
        /// </summary>
        [Serializable]
        public class InMeetingPrefabs
        {
            [SerializeField]
            private InMeetingMenuPrefabs menuPrefabsCategory = new InMeetingMenuPrefabs();

            [SerializeField]
            private InMeetingBtnPrefabs btnPrefabsCategory = new InMeetingBtnPrefabs();

            [SerializeField]
            private InMeetingPanelPrefabs panelPrefabsCategory = new InMeetingPanelPrefabs();

            [SerializeField]
            private InMeetingAltatroRelatedPrefabs altatrorelatedPrefabsCategory = new InMeetingAltatroRelatedPrefabs();

            public InMeetingMenuPrefabs MenuPrefabsCategory
            {
                get { return menuPrefabsCategory; }
            }

            public InMeetingBtnPrefabs BtnPrefabsCategory
            {
                get { return btnPrefabsCategory; }
            }

            public InMeetingPanelPrefabs PanelPrefabsCategory
            {
                get { return panelPrefabsCategory; }
            }

            public InMeetingAltatroRelatedPrefabs AltatrorelatedPrefabsCategory
            {
                get { return altatrorelatedPrefabsCategory; }
            }
        }

        /// <summary>The Genie tablet and the viewers it opens for the content browser's files.</summary>
        [Serializable]
        public class InMeetingMenuPrefabs
        {
            public GameObject mainMenuPrefab;

            public GameObject pptViewerPrefab;

            public GameObject movieMenuPrefab;

            public GameObject picMenuPrefab;

            public GameObject pdfViewerPrefab;

            public GameObject brbMenuPrefab;

            public GameObject waitingRequestWindowControlUiPrefab;
        }

        [Serializable]
        public class InMeetingBtnPrefabs
        {
            public GameObject contentBtnTemplatePrefab;

            public GameObject contentBtn3TemplatePrefab;
        }

        /// <summary>
        /// Six prefabs in three pairs by name (default, XL, L), each size having a hologram field
        /// and a plain one.
        /// </summary>
        [Serializable]
        public class InMeetingPanelPrefabs
        {
            public GameObject panelHologramPrefab;

            public GameObject panelPrefab;

            public GameObject panelHologramXLPrefab;

            public GameObject panelXLPrefab;

            public GameObject panelHologramLPrefab;

            public GameObject panelLPrefab;
        }

        [Serializable]
        public class CommonTBDPrefabs
        {
            public GameObject streamControllerPrefab;
            public GameObject streamModelPrefab;
            public GameObject modelLoadingMenuPrefab;
        }

        [Serializable]
        public class InMeetingAltatroRelatedPrefabs
        {
            public GameObject altatroBulletinTemplate;
            public GameObject altatroDecoWallTemplate;
            public GameObject altatroTalratixContainerEntryBtnDoorTemplate;
        }

        [Serializable]
        public class NotePrefabs
        {
            public GameObject textNotePrefab;
        }
    }
}
