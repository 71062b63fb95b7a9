/*
 * Downloads a picture file, decodes it into a texture and shows it in a UI Image that keeps the
 * picture's aspect ratio inside the Image's designed box. Show picks the parameters and starts
 * RequestOpenPicFile. That request uses a CDN, blob storage or token-based server URL, and its
 * result lands in OnDownloadPicComplete. There the texture is decoded, checked for a failed
 * decode, downscaled to at most 1920x1080, optionally compressed and assigned as a sprite. The
 * open buttons then package the texture into a new picture window, in flat or 360 mode. The
 * texture is owned here and released on Hide and OnDestroy, and isDestroyed keeps late download
 * callbacks and retries from touching a dead object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.UiHelper;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.Menu.InteractionMenu;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>
    /// Picture variant of the file displayer: adds download, decoding, aspect-fit layout, retry of
    /// failed decodes and the extra 360-view open button on top of the base displayer.
    /// </summary>
    public class NORVATECFileDisplayerForPic : NORVATECFileDisplayerBase
    {
        /// <summary>
        /// Its designed sizeDelta is read in Awake as the reference box that every loaded picture
        /// is fitted into.
        /// </summary>
        [SerializeField] /// 目前顯示圖片及控制顯示的Image物件
        private Image displayImg;
        [SerializeField] /// 開啟為球體360圖片檢視的按鈕
        private InteractButton openAs360ImageBtn;
        [SerializeField] /// 開啟為球體360圖片檢視的按鈕的文字
        protected TextMeshProUGUI openAs360ImageBtnText;
        /// <summary>
        /// 當前texture
        /// </summary>
        private Texture2D currentTexture;
        /// <summary>
        /// 控制參數
        /// </summary>
        private NORVATECDisplayPicParam displayParam;
        /// <summary>
        /// 原圖寬度
        /// </summary>
        private int origDisplayImgWidth = 850;
        /// <summary>
        /// 原圖高度
        /// </summary>
        private int origDisplayImgHeight = 500;
        /// <summary>
        /// 原圖比例
        /// </summary>
        private float origDisplayImgRatio = 1.7f;
        /// <summary>
        /// Texture各向異性等級
        /// </summary>
        private readonly int anisotropicLevel = 16;
        /// <summary>
        /// Texture Mipmap Bias
        /// </summary>
        private readonly float mipmapBias;
        /// <summary>
        /// 是否已經載入過圖片
        /// </summary>
        private bool imgDownloaded = false;
        /// <summary>
        /// 當前texture
        /// </summary>
        public Texture2D CurrentTexture { get { return currentTexture; } }
        /// <summary>
        /// Set to false at the start of every request and to true only after a non-empty download
        /// has been decoded, sized and put on the Image, so it stays false after an error or while
        /// a retry is pending.
        /// </summary>
        public bool ImgDownloaded { get { return imgDownloaded; } }
        /// <summary>
        /// 縮圖檔名後綴
        /// </summary>
        private const string thumbnailPostFix = "_tmbnl";
        /// <summary>
        /// 下載錯誤時要重試的次數
        /// </summary>
        private int retryCounter = 0;
        /// <summary>
        /// Handle of the pending delayed re-download, kept so that at most one retry waits at a
        /// time and OnDestroy can stop it.
        /// </summary>
        private Coroutine delayRequestOpenPicFileAgainCoroutine = null;
        /// <summary>
        /// 自己的GameObject是否已經被Destroy了
        /// </summary>
        private bool isDestroyed = false;
        /// <summary>
        /// 用來控制照片位置和大小的RectTransform
        /// </summary>
        private RectTransform imgRectTrans = null;
        /// <summary>
        /// Records the Image's designed size and ratio before any picture resizes it. The fit math
        /// in OnDownloadPicComplete and CopyTextureAndShowOnDisplayImg depends on these values
        /// staying at the design size. If the designed height is 0, the width and height are still
        /// taken but the ratio keeps its 1.7 default.
        /// </summary>
        private void Awake()
        {
            if ( null != displayImg)
            {
                origDisplayImgWidth = (int) displayImg.rectTransform.sizeDelta.x;
                origDisplayImgHeight = (int)displayImg.rectTransform.sizeDelta.y;
                if (displayImg.rectTransform.sizeDelta.y != 0f)
                {
                    // For example, a designed box of 850x500 gives a ratio of 1.7.
                    origDisplayImgRatio = ( displayImg.rectTransform.sizeDelta.x / displayImg.rectTransform.sizeDelta.y);
                    Debug.Log("[NORVATECFileDisplayerForPic][Awake] origDisplayImgRatio : " + origDisplayImgRatio);
                }
            }
        }
        /// <summary>
        /// Entry point for showing one file. The caller's inCb and inErrCb are not passed on:
        /// completion always goes to OnDownloadPicComplete and errors to OnDownloadPictureError.
        /// </summary>
        public override void Show(FileOpUiEvents.SingleFileData inFileData, object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[NORVATECFileDisplayerForPic][Show] inUseThumbnail : " + inUseThumbnail);
            // The base call runs first because fileData, used right below, comes from it.
            base.Show(inFileData, inOtherParam, null, null, false);
            string tempFn = fileData.name;
            // The extra parameter gives the position and scale later applied by
            // UpdateImagePosAndSize. Any other type, or null, falls back to a parameter built from
            // 0, 0, 1, 1.
            displayParam = inOtherParam as NORVATECDisplayPicParam;
            if (displayParam == null)
            {
                displayParam = new NORVATECDisplayPicParam( 0f, 0f, 1f, 1f);
            }
            // Applies the filtering settings to whatever texture the Image already shows, such as
            // a placeholder, until the download replaces it.
            if (null != displayImg && null != displayImg.mainTexture)
            {
                displayImg.mainTexture.anisoLevel = anisotropicLevel;
                displayImg.mainTexture.mipMapBias = mipmapBias;
                Debug.Log("[NORVATECFileDisplayerForPic][Show] displayImg.mainTexture.anisoLevel : " + displayImg.mainTexture.anisoLevel + ", mipmap : " + displayImg.mainTexture.mipmapCount);
            }
            // Starts the download asynchronously, so the button states and texts set below are
            // applied before the picture arrives.
            RequestOpenPicFile(tempFn, fileData.underFolder, fileData.blobData, OnDownloadPicComplete, inUseThumbnail);
            // Both open buttons are disabled when the private picture window limit is already
            // reached, because opening would create another window.
            if ( CommonComponent.ManagerComponent<VRMeetingNORVATECContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
            {
                Debug.Log("[NORVATECFileDisplayerForPic][Show] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPic][Show] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }
            if ( null != openAs360ImageBtn)
            {
                // The 360 button is shown only when the blob info marks the file as a 360 image. A
                // file without blob info never offers it.
                if ( fileData.blobData != null && fileData.blobData.is360Img)
                {
                    openAs360ImageBtn.gameObject.SetActive(true);
                }
                else
                {
                    openAs360ImageBtn.gameObject.SetActive(false);
                }
            }
            SetupL10NTexts();
        }
        /// <summary>
        /// Releases the loaded texture immediately, because it was created here with new Texture2D
        /// and Unity does not free such textures on its own. This is done before the base hides the
        /// panel.
        /// </summary>
        public override void Hide()
        {
            Debug.Log("[NORVATECFileDisplayerForPic][Hide]");
            if (null != currentTexture)
            {
                UnityEngine.Object.DestroyImmediate(currentTexture);
                currentTexture = null;
            }
            base.Hide();
        }
        /// <summary>
        /// Resolves a download source and starts the download, delivering bytes to inCb and
        /// failures to OnDownloadPictureError. Source priority: the CDN URL if set. Otherwise a
        /// blob URL built with the fast area key, the thumbnail one first when a thumbnail is asked
        /// for and the full one as fallback. If no URL comes out, the file is fetched from the web
        /// server with the file-room token.
        /// </summary>
        public void RequestOpenPicFile(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobInfoData,
            WebRequestDownloadComplete inCb, bool inUseThumbnail = false)
        {
            imgDownloaded = false;
            VRMeetingWebRequestManager tempParent = CommonComponent.ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
            string tempFastBaseUrlKey = string.Empty;
            string tempReqUrl = string.Empty;
            if ( null != tempParent)
            {
                // Blob URLs can only be built with this key. If there is no web request manager or
                // the key is empty, the web server route is taken instead.
                tempFastBaseUrlKey = tempParent.GetFastAreaKey();
            }
            if ( inBlobInfoData != null)
            {
                Debug.Log("[NORVATECFileDisplayerForPic][RequestOpenPicFile] inUseThumbnail : " + inUseThumbnail);
                // A CDN URL takes precedence even when a thumbnail was asked for, so a CDN-served
                // file is always fetched at its full URL.
                if ( !string.IsNullOrEmpty(inBlobInfoData.cdnServiceURL))
                {
                    Debug.Log("[NORVATECFileDisplayerForPic][RequestOpenPicFile] CDN URL existed, use it");
                    tempReqUrl = inBlobInfoData.cdnServiceURL;
                }
                else if ( inUseThumbnail )
                {
                    // 下載圖片時使用縮圖
                    if (inBlobInfoData.thumbnailBlobServiceURL != null && inBlobInfoData.thumbnailBlobServiceURL.Length > 0 && string.IsNullOrEmpty(tempFastBaseUrlKey) == false)
                        tempReqUrl = inBlobInfoData.GetThumbnailBlobUrl(tempFastBaseUrlKey);
                    // Runs only when no thumbnail URL came out, so a file without a thumbnail blob
                    // still loads from its full-size blob.
                    if (string.IsNullOrEmpty(tempReqUrl) && inBlobInfoData.blobServiceURL != null && inBlobInfoData.blobServiceURL.Length > 0 && string.IsNullOrEmpty(tempFastBaseUrlKey) == false)
                        tempReqUrl = inBlobInfoData.GetBlobUrl(tempFastBaseUrlKey);
                }
                else
                {
                    // 下載圖片時使用原圖
                    if (inBlobInfoData.blobServiceURL != null && inBlobInfoData.blobServiceURL.Length > 0 && string.IsNullOrEmpty(tempFastBaseUrlKey) == false)
                        tempReqUrl = inBlobInfoData.GetBlobUrl(tempFastBaseUrlKey);
                }
            }
            Debug.Log("[NORVATECFileDisplayerForPic][RequestOpenPicFile]");
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            FileOpUiEvents.DownloadFileBtnClickEvent tempEvent = new FileOpUiEvents.DownloadFileBtnClickEvent();

            string tempFn = inFilename;
            // Downloads land under persistentDataPath/temp, keyed by the file name, so files with
            // the same name share one landing path.
            string tempBaseFolder = System.IO.Path.Combine(Application.persistentDataPath, "temp");
            string tempPath = System.IO.Path.Combine(tempBaseFolder, tempFn);
            // The file name is joined to the temp folder and the result is fully resolved. A name
            // that ends up outside the folder, such as one containing ".." segments or an absolute
            // path, is refused and reported as a download error.
            if (!IsPathUnderFolder(tempBaseFolder, tempPath))
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][RequestOpenPicFile] File name resolves outside the temp folder : " + tempFn);
                OnDownloadPictureError("Invalid file name : " + tempFn);
                return;
            }
            // Backslashes become forward slashes. The parent directory is created beforehand so
            // the landing path can be written even when the name contains subfolders.
            string tempLandingPath = PathProcess(tempPath);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tempLandingPath));
            tempEvent.landingPath = tempLandingPath;
            tempEvent.filename = tempFn;
            tempEvent.underFolder = inUnderFolder;
            // Web server route: the thumbnail is requested by appending the thumbnail suffix to
            // the file path, e.g. "a.jpg" becomes "a.jpg_tmbnl". The file-room token comes from
            // the current session, so a file room must be open.
            if ( string.IsNullOrEmpty(tempReqUrl))
            {
                Debug.Log("[NORVATECFileDisplayerForPic][RequestOpenPicFile] Blob URL is empty, download from web server");
                FileAndTokenData tempTokenAndFileData = new FileAndTokenData();
                tempTokenAndFileData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                if (inUseThumbnail)
                {
                    tempTokenAndFileData.filepath = inFilename + NORVATECFileDisplayerForPic.thumbnailPostFix;
                }
                else
                {
                    tempTokenAndFileData.filepath = inFilename;
                }
                tempTokenAndFileData.underFolder = inUnderFolder;
                tempHelper.DownloadFileWithTokenRequestEx(tempTokenAndFileData, tempEvent, null, inCb,
                    new CallbackDefs.StringDelegate(OnDownloadPictureError));
                return;
            }
            // Blob or CDN route: downloads straight from the resolved URL into the same landing
            // path.
            Debug.Log("[NORVATECFileDisplayerForPic][RequestOpenPicFile] Download from blob URL");
            tempHelper.DownloadFromUrl(tempReqUrl, tempEvent, null, inCb,
                new CallbackDefs.StringDelegate(OnDownloadPictureError));
        }
        /// <summary>
        /// 當照片下載完畢時執行
        /// </summary>
        /// <param name="inData"></param>
        /// <param name="inPath"></param>
        public void OnDownloadPicComplete(byte[] inData, string inPath)
        {
            // A download can finish after this object was destroyed. The flag set in OnDestroy
            // stops the callback from touching released textures or UI.
            if ( isDestroyed)
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] The parent gameObject was destroyed, no need to execute the callback");
                return;
            }
            Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] File size : " + (inData != null ? inData.Length : 0));
            // Null or empty data is ignored without a message: imgDownloaded stays false and the
            // Image keeps its previous content.
            if ( inData != null && inData.Length > 0)
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] Try to load as texture");
                if ( null != currentTexture)
                {
                    Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] Previous page existed, release it");
                    Destroy(currentTexture);
                    currentTexture = null;
                }
                if ( null == currentTexture)
                {
                    // Created at 2x2 with mipmaps. LoadImage then resizes it to the real picture
                    // size.
                    currentTexture = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                    currentTexture.mipMapBias = mipmapBias;
                    currentTexture.anisoLevel = anisotropicLevel;
                    currentTexture.name = "PicTex_" + inPath;
                }
                currentTexture.LoadImage( inData, false);
                Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] currentTexture width : " + currentTexture.width + ", height : " + currentTexture.height);
                Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] retryCounter : " + retryCounter);
                // A decoded size of 8 pixels or less in either dimension is treated as a failed
                // download. It is retried after a random delay while retryCounter is 0 or 1, so
                // there are at most two retries. After that, the small texture is kept and shown
                // as it is.
                if ( retryCounter < 2 && (currentTexture.width <= 8 || currentTexture.height <= 8))
                {
                    Debug.LogError("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] Loaded a very small texture, need to re-download it again");
                    Destroy(currentTexture);
                    currentTexture = null;
                    // Stops an earlier pending retry so only one delayed request exists.
                    if ( delayRequestOpenPicFileAgainCoroutine != null)
                    {
                        this.StopCoroutine(delayRequestOpenPicFileAgainCoroutine);
                        delayRequestOpenPicFileAgainCoroutine = null;
                    }
                    // The retry uses fileData and the default thumbnail flag of false, so it
                    // always asks for the full picture, even if the first request was for a
                    // thumbnail.
                    delayRequestOpenPicFileAgainCoroutine = StartCoroutine(this.DelayRequestOpenPicFileAgain(fileData));
                    retryCounter++;
                    return;
                }
                int tempNewWidth;
                int tempNewHeight;
                // Caps the texture at 1920x1080 while keeping its ratio, replacing it with a
                // resized copy only when the size changes.
                DetermineNewSize(currentTexture.width, currentTexture.height, out tempNewWidth, out tempNewHeight);
                if ( currentTexture.width != tempNewWidth || ( currentTexture.height != tempNewHeight))
                {
                    currentTexture = ResizeTexture(currentTexture, tempNewWidth, tempNewHeight, currentTexture.name);
                }
                // Fits the Image to the picture's ratio inside the designed box. With a box of
                // 850x500 (ratio 1.7): a 1920x1080 picture has ratio about 1.78, which is wider,
                // so the width stays 850 and the height becomes 850/1.78, about 478. A square
                // 1000x1000 picture has ratio 1, so the height stays 500 and the width becomes
                // 500.
                if ( null != currentTexture && currentTexture.height > 8 && currentTexture.width > 8 && origDisplayImgWidth > 0 && origDisplayImgHeight > 0 )
                {
                    float tempTexRatio = ((float)currentTexture.width) / ((float)currentTexture.height);
                    Debug.Log("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] tempTexRatio :  " + tempTexRatio);
                    if ( tempTexRatio > origDisplayImgRatio)
                    {
                        float tempNewSizeY = ((1f / tempTexRatio) * origDisplayImgWidth);
                        if ( null != displayImg)
                        {
                            displayImg.rectTransform.sizeDelta = new Vector2(origDisplayImgWidth, tempNewSizeY);
                        }
                    }
                    else
                    {
                        float tempNewSizeX = tempTexRatio * origDisplayImgHeight;
                        if (null != displayImg)
                        {
                            displayImg.rectTransform.sizeDelta = new Vector2(tempNewSizeX, origDisplayImgHeight);
                        }
                    }
                }
                /// 設置此Texture為壓縮格式
                VisualQuality tempQuality = QualityUtils.GetCurrentVisualQuality();
                // Compression runs only at Mid or High visual quality. It happens after the resize
                // and before the sprite is made from the texture.
                if ( (tempQuality == VisualQuality.Mid) || ( tempQuality == VisualQuality.High))
                {
                    currentTexture.Compress(true);
                }
                if ( null != displayImg)
                {
                    // The sprite covers the whole texture with a centered pivot.
                    displayImg.sprite = Sprite.Create(currentTexture, new Rect(0f, 0f, currentTexture.width, currentTexture.height),
                        new Vector2(0.5f, 0.5f));
                }
                // Position and scale come last, so the stored parameter is applied on top of the
                // freshly sized Image.
                if ( displayParam != null)
                {
                    UpdateImagePosAndSize(displayParam.x, displayParam.y, displayParam.scaleX, displayParam.scaleY);
                }
                else
                {
                    Debug.LogError("[NORVATECFileDisplayerForPic][OnDownloadPicComplete] displayParam is null");
                }
                imgDownloaded = true;
            }
        }
        /// <summary>
        /// Waits a random 1 to 3 seconds before asking again. The request is dropped if the object
        /// was destroyed meanwhile or there is no file data.
        /// </summary>
        private IEnumerator DelayRequestOpenPicFileAgain(FileOpUiEvents.SingleFileData inFileData)
        {
            float tempDelay = UnityEngine.Random.Range(1f, 3f);
            Debug.Log("[NORVATECFileDisplayerForPic][DelayRequestOpenPicFileAgain] tempDelay : " + tempDelay);
            yield return new WaitForSeconds(tempDelay);
            if (inFileData != null && isDestroyed == false)
            {
                // Passes OnDownloadPicComplete again, so each retry goes through the same size
                // check and can schedule the next retry.
                RequestOpenPicFile(inFileData.name, inFileData.underFolder, inFileData.blobData, OnDownloadPicComplete);
            }
        }
        /// <summary>
        /// 複製Texture並顯示在displayImage之上
        /// </summary>
        /// <param name="inTex"></param>
        public void CopyTextureAndShowOnDisplayImg(Texture2D inTex)
        {
            Debug.Log("[NORVATECFileDisplayerForPic][CopyTextureAndShowOnDisplayImg][Enter]");
            if ( null == inTex)
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] Input texture is null");
                return;
            }
            Debug.Log("[NORVATECFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] inTex : " + inTex.width + ", " + inTex.height + ", format : " + inTex.format);
            // Only the reference is cleared here. The previously held texture is not destroyed by
            // this method.
            currentTexture = null;
            currentTexture = new Texture2D(inTex.width, inTex.height, inTex.format, true);
            currentTexture.mipMapBias = mipmapBias;
            currentTexture.anisoLevel = anisotropicLevel;
            Graphics.CopyTexture(inTex, currentTexture);
            if (null != currentTexture && currentTexture.height > 8 && currentTexture.width > 8 && origDisplayImgWidth > 0 && origDisplayImgHeight > 0)
            {
                float tempTexRatio = ((float)currentTexture.width) / ((float)currentTexture.height);
                Debug.Log("[NORVATECFileDisplayerForPic][CopyTextureAndShowOnDisplayImg] tempTexRatio :  " + tempTexRatio);
                if (tempTexRatio > origDisplayImgRatio)
                {
                    float tempNewSizeY = ((1f / tempTexRatio) * origDisplayImgWidth);
                    displayImg.rectTransform.sizeDelta = new Vector2(origDisplayImgWidth, tempNewSizeY);
                }
                else
                {
                    float tempNewSizeX = tempTexRatio * origDisplayImgHeight;
                    displayImg.rectTransform.sizeDelta = new Vector2(tempNewSizeX, origDisplayImgHeight);
                }
            }
            displayImg.sprite = Sprite.Create(currentTexture, new Rect(0f, 0f, currentTexture.width, currentTexture.height),
                new Vector2(0.5f, 0.5f));
            Debug.Log("[NORVATECFileDisplayerForPic][CopyTextureAndShowOnDisplayImg][Leave]");
        }
        /// <summary>
        /// 下載檔案發生錯誤時執行
        /// </summary>
        /// <param name="inError"></param>
        private void OnDownloadPictureError(string inError)
        {
            Debug.LogError("[NORVATECFileDisplayerForPic][OnDownloadPictureError] Error : " + inError);
            CommonComponent.EventBus.TriggerEvent<FileRequestErrorEvent>(new FileRequestErrorEvent(""));
        }
        /// <summary>
        /// os related path process
        /// </summary>
        /// <param name="p_path"></param>
        /// <returns></returns>
        private string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }
        /// <summary>
        /// 檢查路徑是否位於指定資料夾之內
        /// </summary>
        private static bool IsPathUnderFolder(string inBaseFolder, string inPath)
        {
            string tempBase = System.IO.Path.GetFullPath(inBaseFolder).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string tempFull = System.IO.Path.GetFullPath(inPath);
            return tempFull.StartsWith(tempBase, StringComparison.Ordinal);
        }
        /// <summary>
        /// 當物件被Destroy時執行
        /// </summary>
        private void OnDestroy()
        {
            if ( null != currentTexture)
            {
                UnityEngine.Object.DestroyImmediate(currentTexture);
                currentTexture = null;
            }
            isDestroyed = true;
            if (delayRequestOpenPicFileAgainCoroutine != null)
            {
                this.StopCoroutine(delayRequestOpenPicFileAgainCoroutine);
                delayRequestOpenPicFileAgainCoroutine = null;
            }
        }
        /// <summary>
        /// 當開啟按鈕被按下時
        /// </summary>
        public void OnOpenBtnClick()
        {
            Debug.Log("[NORVATECFileDisplayerForPic][OnOpenBtnClick][Enter]");
            OpenToPicWindow(false);
            Debug.Log("[NORVATECFileDisplayerForPic][OnOpenBtnClick][Leave]");
        }
        /// <summary>
        /// Moves and scales the Image in its parent's local space. The z of both position and scale
        /// is kept, so only x and y change. The RectTransform is looked up once and then cached.
        /// </summary>
        public void UpdateImagePosAndSize( float inX, float inY, float inScaleX, float inScaleY)
        {
            if ( null == displayImg)
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][UpdateImagePosAndSize] displayImg is null");
                return;
            }
            if ( null == imgRectTrans)
            {
                imgRectTrans = displayImg.GetComponent<RectTransform>();
            }
            if ( null == imgRectTrans)
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][UpdateImagePosAndSize] imgRectTrans is null");
                return;
            }

            if (null != imgRectTrans)
            {
                imgRectTrans.localPosition = new Vector3(inX, inY, imgRectTrans.localPosition.z);
                imgRectTrans.localScale = new Vector3(inScaleX, inScaleY, imgRectTrans.localScale.z);
            }
        }
		/// <summary>
		/// Turns the Image off and on again in one step, which makes the component run its disable
		/// and enable handling again without any visible change in state.
		/// </summary>
		public void ReEnableImg()
		{
			if (null != displayImg)
			{
				displayImg.enabled = false;
				displayImg.enabled = true;
			}
		}
        /// <summary>
        /// Fits a size inside 1920x1080, keeping its ratio, and only ever shrinks it. Example:
        /// 3840x1080 gives ratios 2 and 1, so the width is the limit: 1920x540. 1000x2160 gives
        /// ratios 0.52 and 2, so the height is the limit: 500x1080. Sizes that are zero or
        /// negative, or already within both limits, come back unchanged. The computed side is
        /// truncated to an int.
        /// </summary>
        private void DetermineNewSize(int inWidth, int inHeight, out int newWidth, out int newHeight)
        {
            Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize][Enter] inWidth : " + inWidth + ", inHeight : " + inHeight);
            newWidth = inWidth;
            newHeight = inHeight;
            if ( inWidth <= 0 || inHeight <= 0)
            {
                Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize][Leave] inWidth or inHeight is smaller than 0");
                return;
            }
            float tempWidthRatio = (float)inWidth / 1920f;
            float tempHeightRatio = (float)inHeight / 1080f;
            if (tempWidthRatio > 1 || tempHeightRatio > 1)
            {
                if ( tempWidthRatio >= tempHeightRatio)
                {
                    newWidth = 1920;
                    newHeight = (int)((float) inHeight * (1920f / (float)inWidth));
                    Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize] Calc based on width, newWidth : " + newWidth + ", newHeight : " + newHeight);
                }
                else
                {
                    newHeight = 1080;
                    newWidth = (int)((float) inWidth * (1080f / (float)inHeight));
                    Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize] Calc based on height, newWidth : " + newWidth + ", newHeight : " + newHeight);
                }
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize] width and height are both not over 1080p, no need to re-scale");
            }
            Debug.Log("[NORVATECFileDisplayerForPic][DetermineNewSize][Leave]");
        }
        /// <summary>
        /// Keeps the 360 button's enabled state in step with the main open button, so both obey the
        /// private picture window limit together.
        /// </summary>
        public override void EnableOpenBtn(bool inEnable)
        {
            Debug.Log("[NORVATECFileDisplayerForPic][EnableOpenBtn][Enter]");
            base.EnableOpenBtn(inEnable);
            if ( null != openAs360ImageBtn)
            {
                openAs360ImageBtn.SetBtnEnable(inEnable);
            }
            Debug.Log("[NORVATECFileDisplayerForPic][EnableOpenBtn][Leave]");
        }
        /// <summary>
        /// Opens the current picture in a picture window in 360 mode.
        /// </summary>
        public void OnOpenAs360BtnClick()
        {
            Debug.Log("[NORVATECFileDisplayerForPic][OnOpenAs360BtnClick][Enter]");
            OpenToPicWindow(true);
            Debug.Log("[NORVATECFileDisplayerForPic][OnOpenAs360BtnClick][Leave]");
        }

        /// <summary>
        /// Hands the file data and currentTexture to a new picture window through the event bus.
        /// The texture is passed as it is, so it may be null if the download has not finished. Any
        /// drag in progress on the file browser is stopped first, because the new window is created
        /// relative to the browser's panel.
        /// </summary>
        private void OpenToPicWindow(bool in360Mode)
        {
            Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow][Enter]");
            NORVATECPicDataPackage tempPicPackage = new NORVATECPicDataPackage(fileData, currentTexture, in360Mode);
            NORVATECPanelFileBrowserController tempPanelBrowserCtrller = null;
            if ( null != parentPanelGameObject)
            {
                tempPanelBrowserCtrller = parentPanelGameObject.GetComponent<NORVATECPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][OpenToPicWindow] No parentPanelGameObject");
            }
            if (null != tempPanelBrowserCtrller && tempPanelBrowserCtrller.StatusBar.IsDragging())
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                tempPanelBrowserCtrller.StatusBar.StopDragging();
            }
            // In non-VR mode, a temporary GameObject is placed in front of the view camera only to
            // get a position and rotation for the new window. In VR, the window is created
            // relative to the parent panel instead.
            if ( CommonComponent.VRSystem.instance.IsNonVRMode && parentPanelGameObject != null)
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] Create content window in specific transform in viewer mode.");
                GameObject tempDummyGo = new GameObject();
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(tempDummyGo.transform);
                CommonComponent.EventBus.TriggerEvent<NORVATECCreatePicFileWindowEvent>(new NORVATECCreatePicFileWindowEvent(CommonComponent.Hand.RIGHT, tempPicPackage, tempDummyGo.transform.position, tempDummyGo.transform.rotation, false, null));
            }
            else
            {
                CommonComponent.EventBus.TriggerEvent<NORVATECCreatePicFileWindowEvent>(new NORVATECCreatePicFileWindowEvent(CommonComponent.Hand.RIGHT, parentPanelGameObject, tempPicPackage));
            }

            // Checked after the window-creation event is sent, so the buttons turn off as soon as
            // this window reaches the private picture limit.
            if ( CommonComponent.ManagerComponent<VRMeetingNORVATECContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }
            // Opening a picture also closes the file browser. If the parent is not a file browser,
            // that step is skipped and only logged.
            if (null != tempPanelBrowserCtrller)
            {
                Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] Try to close file browser when open a content window");
                tempPanelBrowserCtrller.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError("[NORVATECFileDisplayerForPic][OpenToPicWindow] parentPanelGameObject is not a file browser");
            }
            Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow] Send telemetry");
            // Send telemetry
            CommonComponent.EventBus.TriggerEvent<TelemetryOpenFileRequestEvent>(new TelemetryOpenFileRequestEvent(FileType.Picture));
            Debug.Log("[NORVATECFileDisplayerForPic][OpenToPicWindow][Leave]");
        }

        /// <summary>
        /// Sets the 360 button's label. For files marked as 360 images, the main open button is
        /// relabelled as the 2D view, because the 360 button now offers the other view.
        /// </summary>
        protected override void SetupL10NTexts()
        {
            base.SetupL10NTexts();
            if (openAs360ImageBtnText!= null)
            {
                openAs360ImageBtnText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open_360video");
            }
            if (null != fileData && null != fileData.blobData && fileData.blobData.is360Img && null != openBtnText)
            {
                openBtnText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open_2DView");
            }
        }
    }

    /// <summary>
    /// Plain holder pairing a page index with a comment string, both set through the constructor.
    /// </summary>
    public class NORVATECDisplayPptParam
    {
        public int pageIndex;
        public string comments;
        public NORVATECDisplayPptParam(int inPageIndex, string inStr)
        {
            pageIndex = inPageIndex;
            comments = inStr;
        }
    }
}
