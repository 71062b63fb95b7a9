/*
 * Exposes the main tablet menu's anchors and sub-layer layout data to other code, and manages one
 * default content object plus a loading indicator. Awake instantiates the tablet mesh prefab under
 * this object. CreateDefaultContent instantiates the default-content prefab under the middle
 * panel, and DestroyDefaultContent removes it. The two loading methods share one circle and one
 * label, so whichever call comes last decides what is shown.
 */
using TMPro;
using UiLibrary;
using UnityEngine;
using VRMeeting;

namespace VRMeeting.Menu {
    public class MainMenuView : MenuView
    {
        [SerializeField]
        private Transform middlePanelRoot;

        [SerializeField]
        private Transform customAttachedMenuRoot;

        [SerializeField]
        private SubLayerLayoutData midSubLayerLayoutData;

        [SerializeField]
        private SubLayerLayoutData leftSubLayerLayoutData;

        [SerializeField]
        private GameObject loadingCircle;

        [SerializeField]
        private TextMeshPro loadingTextMsg;

        public Transform MiddlePanelRoot
        {
            get { return middlePanelRoot; }
        }

        public Transform CustomAttachedMenuRoot
        {
            get { return customAttachedMenuRoot; }
        }

        public SubLayerLayoutData MidSubLayerLayoutData
        {
            get { return midSubLayerLayoutData; }
        }

        public SubLayerLayoutData LeftSubLayerLayoutData
        {
            get { return leftSubLayerLayoutData; }
        }

        /// <summary>
        /// Null until CreateDefaultContent runs; it holds the latest instance created.
        /// </summary>
        private GameObject defaultContent;

        public GameObject DefaultContent
        {
            get { return defaultContent; }
        }

        public void CreateDefaultContent()
        {
            GameObject prefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.genieDefaultContentPrefab;
            // Passing false places the prefab by its local transform relative to the middle panel
            // rather than keeping its world pose.
            defaultContent = Instantiate(prefab, MiddlePanelRoot, false);
        }

        public void DestroyDefaultContent()
        {
            // Unity's bool conversion treats both null and an already destroyed object as false,
            // so this skips both cases. The field still holds the reference after Destroy.
            if (defaultContent)
            {
                Destroy(defaultContent);
            }
        }


        public void OnWaitForRequest(bool startWaiting, string msg)
        {
            loadingCircle.SetActive(startWaiting);
            loadingTextMsg.text = msg;
            // The font size is reset on every call, overriding any size set elsewhere on this
            // label.
            loadingTextMsg.fontSize = 0.3f;
        }

        public void OnIsBuffering(bool isBuffering)
        {
            loadingCircle.SetActive(isBuffering);
            // The buffering text is written even when isBuffering is false; only the circle
            // follows the flag.
            loadingTextMsg.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MediaPlayer_Buffering");
            loadingTextMsg.fontSize = 0.3f;
        }

		private void Awake()
		{
			Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.genieTabletMeshPrefab, this.transform, false);
		}
	}
}
