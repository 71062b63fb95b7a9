using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>
    /// A file browser's preview of one kind of file: shows the chosen file; its Open button opens the file as a content
    /// window of the browser's panel (parentPanelGameObject).
    /// </summary>
    public class NORVATECFileDisplayerBase : MonoBehaviour
    {
        // Pages a PDF preview loads before it releases its page textures (4K pages sooner).
        protected const int gcForEvery4kPages = 2;
        protected const int gcForEveryNon4kPages = 10;

        [SerializeField]
        protected GameObject parentPanelGameObject;
        [SerializeField]
        protected InteractButton openBtn;
        [SerializeField]
        protected TextMeshProUGUI openBtnText;

        protected FileOpUiEvents.SingleFileData fileData;

        /// <summary>
        /// The base ignores inOtherParam, both callbacks and inUseThumbnail. It only keeps the file
        /// data, shows the object and sets the localized button text.
        /// </summary>
        public virtual void Show(FileOpUiEvents.SingleFileData inFileData, object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[NORVATECFileDisplayerBase][Show] " + inFileData.underFolder + inFileData.name);
            fileData = inFileData;
            gameObject.SetActive(true);
            SetupL10NTexts();
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void EnableOpenBtn(bool inEnable)
        {
            if (null != openBtn)
            {
                openBtn.SetBtnEnable(inEnable);
            }
        }

        protected virtual void SetupL10NTexts()
        {
            if (null != openBtnText)
            {
                openBtnText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open");
            }
        }

        /// <summary>A copy of the texture scaled to the size (drawn through a render texture).</summary>
        protected Texture2D ResizeTexture(Texture2D inTex, int inWidth, int inHeight, string inName)
        {
            RenderTexture tempRt = new RenderTexture(inWidth, inHeight, 0);
            // Saved so that the caller's active render texture is back in place on return.
            RenderTexture tempPrevActive = RenderTexture.active;
            Graphics.Blit(inTex, tempRt);
            // ReadPixels copies from the active render texture, so this must come after the blit
            // and before the read.
            RenderTexture.active = tempRt;
            Texture2D tempResult = new Texture2D(inWidth, inHeight, TextureFormat.RGBA32, true);
            tempResult.ReadPixels(new Rect(0f, 0f, inWidth, inHeight), 0, 0);
            tempResult.Apply();
            tempResult.name = inName;
            // Restored before the release, so the active target never points at a released
            // texture.
            RenderTexture.active = tempPrevActive;
            tempRt.Release();
            Destroy(tempRt);
            return tempResult;
        }
    }
}
