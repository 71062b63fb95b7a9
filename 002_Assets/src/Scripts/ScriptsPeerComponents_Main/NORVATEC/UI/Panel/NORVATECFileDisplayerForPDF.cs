/*
 * Shows one PDF page as a UI image and fits it into the box the image had at startup. Show stores
 * the caller's callbacks and picks a display parameter, using page 1 with no offset and unit scale
 * for previews. It may fetch the total page count first, then ShowPdfPage chooses one of three
 * sources: a thumbnail found by S3 key, a per-page blob URL, or a page rendered by the server.
 * Downloaded bytes reach OnPdfPageIndexImageComplete, which decodes them into a reused buffer
 * texture, retries very small results, scales down to the visual-quality limit, then sizes and
 * places the image. Textures are held in currentTexture and tempBufferTex and released on a
 * page-count threshold, on Hide and on OnDestroy, and isDestroyed stops late download callbacks
 * from touching a destroyed object.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.Models;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.UI;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.NORVATEC;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.TimeUtils;

namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>
    /// Show must run before any page load, because every load path reads displayParam and fileData
    /// and stops with an error log when either is null.
    /// </summary>
    public class NORVATECFileDisplayerForPdf : NORVATECFileDisplayerBase
    {
        /// <summary>
        /// Target image for every page; its sizeDelta in Awake becomes the box that each page is
        /// fitted into.
        /// </summary>
        [SerializeField]
        private Image displayImg;
        private NORVATECDisplayPdfParam displayParam;

        private Texture2D currentTexture = null;
        /// <summary>
        /// Filtering settings applied to each page texture and to the image's existing texture in
        /// Show; anisotropic filtering keeps the page sharper when seen at an angle.
        /// </summary>
        private readonly int anisotropicLevel = 16;
        private readonly float mipmapBias = 0;

        /// <summary>
        /// Set by Show. The error callback is cleared after its first call, so later errors go
        /// unreported until Show runs again; the complete callback is kept and fires on each page
        /// load.
        /// </summary>
        private CallbackDefs.ObjDelegate cbForRequestPageComplete = null;
        private CallbackDefs.StringDelegate cbForRequestPageError = null;

        /// <summary>
        /// -1 means the count is unknown. Show fetches it whenever the value is 0 or less, and Hide
        /// resets it to -1.
        /// </summary>
        private int totalPageNum = -1;
        /// <summary>
        /// Handle of the current blob download, kept so that a newer page request or OnDestroy can
        /// cancel it.
        /// </summary>
        private Coroutine downloadFromUrlCoroutine = null;

        public int TotalPageNum
        {
            get
            {
                return totalPageNum;
            }
            set
            {
                totalPageNum = value;
            }
        }

        /// <summary>
        /// Fallback box size; Awake replaces it with the image's designed size before any page is
        /// fitted.
        /// </summary>
        private float origImgWidth = 850;
        private float origImgHeight = 500;

        public float OrigImgWidth
        {
            get
            {
                return origImgWidth;
            }
        }

        public float OrigImgHeight
        {
            get
            {
                return origImgHeight;
            }
        }

        /// <summary>
        /// Counts page loads that arrived while a texture was already shown; when it reaches the 4K
        /// or non-4K threshold, both textures are destroyed and the count starts again.
        /// </summary>
        private int loadPageCounter = 0;
        /// <summary>
        /// Decode target reused across pages until the next full release; when no resize is needed
        /// it is the same object as currentTexture.
        /// </summary>
        private Texture2D tempBufferTex = null;

        /// <summary>
        /// Number of re-downloads tried for the current page because the decoded image was 8x8 or
        /// smaller.
        /// </summary>
        private int downloadTexAgainBecauseSizeCounter = 0;

        /// <summary>
        /// Set in OnDestroy so that downloads finishing later return before touching textures or
        /// the image.
        /// </summary>
        private bool isDestroyed = false;

        void Awake()
        {
            // The size is read here, before any page changes sizeDelta, so the fit box stays the
            // designed one and not the last page's shape.
            origImgWidth = displayImg.rectTransform.sizeDelta.x;
            origImgHeight = displayImg.rectTransform.sizeDelta.y;
            Debug.Log("[NORVATECFileDisplayerForPdf][Awake] origImgWidth : " + origImgWidth + ", origImgHeight : " + origImgHeight);
        }

        public override void Show(FileOpUiEvents.SingleFileData inFileData
            , object inOtherParam
            , CallbackDefs.ObjDelegate inCb = null
            , CallbackDefs.StringDelegate inErrCb = null
            , bool inUseThumbnail = false)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][Show] inUseThumbnail : " + inUseThumbnail);
            // The base receives no callbacks. They are kept here and called only by the page-load
            // and error handlers of this class.
            base.Show(inFileData, inOtherParam, null, null, false);
            displayParam = inOtherParam as NORVATECDisplayPdfParam;

            cbForRequestPageComplete = inCb;
            cbForRequestPageError = inErrCb;

            // Applies the same filtering to whatever texture the image already shows, before a new
            // page arrives.
            if (null != displayImg.mainTexture)
            {
                displayImg.mainTexture.anisoLevel = anisotropicLevel;
                displayImg.mainTexture.mipMapBias = mipmapBias;
                Debug.Log("[NORVATECFileDisplayerForPdf][Show] displayImg.mainTexture.anisoLevel : " + displayImg.mainTexture.anisoLevel + ", mipmap : " + displayImg.mainTexture.mipmapCount);
            }

            // No parameter object, or one of another type, is treated as a preview. A thumbnail
            // may be used only on this path.
            if (null == displayParam)
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][Show] No args, should be preview, show the first page.");
                // Page 1, zero offset and scale 1 on both axes, which leaves the fitted image
                // unmoved and unscaled.
                displayParam = new NORVATECDisplayPdfParam(1, 0f, 0f, 1f, 1f);
                
                ShowPdfPage(inUseThumbnail);
            }
            else
            {
                // The page is shown only from inside the callback. If the count request is never
                // sent, for example because there is no current file room, nothing is displayed.
                if(totalPageNum <= 0)
                {
                    GetPdfTotalPageNumWebRequest((str) =>
                    {
                        // On a parse failure TryParse leaves 0, which is replaced by -1 so the
                        // next Show asks again. The page is shown either way.
                        var res = int.TryParse(str, out totalPageNum);
                        if (!res)
                        {
                            totalPageNum = -1;
                        }
                        Debug.Log("[NORVATECFileDisplayerForPdf][Show] Got total page num : " + totalPageNum);
                        
                        ShowPdfPage();
                    });
                }
                else
                {
                    ShowPdfPage();
                }
            }

            // Checked on every Show so the open button matches the current number of private PDF
            // windows.
            if (ManagerComponent<VRMeetingNORVATECContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][Show] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][Show] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }
        }

        public override void Hide()
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][Hide]");
            // Clearing the count and the parameter makes the next Show fetch the count again and
            // rebuild its display state.
            totalPageNum = -1;
            displayParam = null;

            if (null != currentTexture)
            {
                // Releases the displayed texture at once instead of waiting for garbage
                // collection.
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }

            base.Hide();
        }

        /// <summary>
        /// Chooses the source of the page image: a thumbnail, a blob URL for the page index, or a
        /// server render that also gets the move and scale values.
        /// </summary>
        private void ShowPdfPage(bool inUseThumbnail = false)
        {
            // HACK : directly use displayParam here instead of previous fileData
            if (null == displayParam)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][ShowPdfPage] displayParam is null");
                return;
            }
            if (null == fileData)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][ShowPdfPage] fileData is null");
                return;
            }

            Debug.Log("[NORVATECFileDisplayerForPdf][ShowPdfPage] x : " + displayParam.moveX + ", y : " + displayParam.moveY + ", scale X : " + displayParam.scaleX + ", scale Y :" + displayParam.scaleY);

            // Both the flag and a non-empty S3 key are required. This path returns early and never
            // reaches OnPdfPageIndexImageComplete.
            if(inUseThumbnail && !string.IsNullOrEmpty(fileData.thumbnailS3Key))
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][ShowPdfPage] This file has thumbnail, try to get S3 key and download it");
                var input = new RetrieveDeepLinkImageUrlByS3KeyInputData();
                input.s3Key = fileData.thumbnailS3Key;
                var request = new VrMeetingWebServiceHelperForTalratixOrgDeepLink();
                request.RetrieveDeepLinkImageUrlByS3KeyRequest(input, OnRetrieveImageUrlByS3KeyComplete, OnRetrieveImageUrlByS3KeyFailed);

                return;
            }

            // use url to download from blob
            var downloadUrl = string.Empty;
            // A URL is looked up only when blob URLs exist; an empty result means no entry matched
            // this page index.
            if(fileData.blobData != null && fileData.blobData.blobServiceURL != null)
            {
                downloadUrl = GetUrlByPageIndex(displayParam.pageIndex);
                Debug.Log("[NORVATECFileDisplayerForPdf][ShowPdfPage] Page index : " + displayParam.pageIndex);
            }
            // With no blob URL, the server renders the page from displayParam, and the bytes go to
            // the same completion handler.
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][ShowPdfPage] Try to download from url");
                DownloadPdfPageFromUrl(fileData.name, fileData.underFolder, downloadUrl, OnPdfPageIndexImageComplete);
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][ShowPdfPage] This PDF has NO blob URL");
                RequestPdfPageIndex(OnPdfPageIndexImageComplete, displayParam);
            }
        }

        /// <summary>
        /// Expects JSON with a Urls array and uses only the first entry's Url.
        /// </summary>
        private void OnRetrieveImageUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete][Enter]");

            UrlsData res = null;
            if(!string.IsNullOrEmpty(inStr))
            {
                // Malformed JSON is logged and res stays null, so nothing is downloaded and no
                // callback is called.
                try
                {
                    res = JsonUtility.FromJson<UrlsData>(inStr);
                }
                catch(System.Exception e)
                {
                    Debug.LogError("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inStr);
                }
            }

            if(null != res
                && null != res.Urls
                && res.Urls.Length > 0
                && !string.IsNullOrEmpty(res.Urls[0].Url))
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete] Try to download thumbnail from URL");
                var helper = new VrMeetingWebServiceHelper();
                var url = res.Urls[0].Url;
                // The thumbnail becomes the sprite directly. There is no downscale, no rect
                // fitting and no page-complete callback, and the previous currentTexture is
                // replaced without being destroyed here.
                var cb = new WebRequestDownloadTextureComplete((Texture2D inTexture, string inLandingPath)=>
                {
                    currentTexture = inTexture;
                    displayImg.sprite = Sprite.Create(currentTexture, 
                        new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f,0.5f), 100, 0, SpriteMeshType.FullRect);
                });
                var errCb = new CallbackDefs.StringDelegate((inErr)=>
                {
                    Debug.LogError("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete] Download thumbnail failed, err : " + inErr);
                });
                // A timestamp prefix gives each thumbnail download its own landing name.
                helper.DownloadFromUrl(url,
                    cb,
                    errCb,
                    TimeUtility.GetCurTimeStamp() + "_thumbnail.png");
            }

            Debug.Log("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyComplete][Leave]");
        }

        private void OnRetrieveImageUrlByS3KeyFailed(string inErr)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
        }


        /// <summary>
        /// Sends the file name, folder and room token; the server's reply string goes unchanged to
        /// inCb. Without a current file room it logs and returns, and inCb is never called.
        /// </summary>
        public void GetPdfTotalPageNumWebRequest(CallbackDefs.StringDelegate inCb)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][GetPdfTotalPageNumWebRequest][Enter]");
            if (null == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][GetPdfTotalPageNumWebRequest] CurrentFileRoomData is null");
                return;
            }

            var helper = new VrMeetingWebServiceHelper();

            var fileAndToken = new FileAndTokenData();
            fileAndToken.filepath = fileData.name;
            fileAndToken.underFolder = fileData.underFolder;
            fileAndToken.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

            helper.GetPdfTotalPagesRequest(fileAndToken, inCb, OnGetPdfTotalPageRequestError);
            Debug.Log("[NORVATECFileDisplayerForPdf][GetPdfTotalPageNumWebRequest][Leave]");
        }
        /// <summary>
        /// On failure, inCb is not called. An empty-message FileRequestErrorEvent is raised on the
        /// event bus.
        /// </summary>
        private void OnGetPdfTotalPageRequestError(string str)
        {
            Debug.LogError("[NORVATECFileDisplayerForPdf][OnGetPdfTotalPageRequestError] Error: " + str);
            EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }

        /// <summary>
        /// Downloads one page image from a blob URL into a temp file and passes the bytes to inCb.
        /// </summary>
        private void DownloadPdfPageFromUrl(string inFilename
            , string inUnderFolder
            , string inUrl
            , WebRequestDownloadComplete inCb)
        {
            var helper = new VrMeetingWebServiceHelper();

            // Only one blob download is tracked. An earlier one still stored is cancelled so its
            // result cannot arrive after the newer page.
            if (null != downloadFromUrlCoroutine)
            {
                Debug.LogWarning("[NORVATECFileDisplayerForPdf][DownloadPdfPageFromUrl] Last download is still doing, cancel it.");
                helper.CancelDownloadImmediately(downloadFromUrlCoroutine);
                downloadFromUrlCoroutine = null;
            }

            var downloadData = new FileOpUiEvents.DownloadFileBtnClickEvent();
            var firstLevelName = inFilename;

            // For example, the name "docs/a.png" lands at persistentDataPath/temp/docs/a.png, with
            // backslashes turned into slashes.
            var landingPath = Path.Combine(Path.Combine(Application.persistentDataPath, "temp"), firstLevelName);
            var fixedPath = PathProcess(landingPath);
            // Creates the temp folder and any folders named in the file name. Folders that already
            // exist are left as they are.
            Directory.CreateDirectory(Path.GetDirectoryName(fixedPath));

            downloadData.landingPath = fixedPath;
            downloadData.filename = firstLevelName;
            downloadData.underFolder = inUnderFolder;
            // The handle is stored so the next request or OnDestroy can cancel this download.
            downloadFromUrlCoroutine = helper.DownloadFromUrl(
                inUrl
                , downloadData
                , null
                , inCb
                , OnDownloadPdfPageFromUrlError);
        }

        private void OnDownloadPdfPageFromUrlError(string inErr)
        {
            Debug.LogError("[NORVATECFileDisplayerForPdf][OnDownloadPdfPageFromUrlError] Error : " + inErr);
            // The error callback is called once, then cleared.
            if (null != cbForRequestPageError)
            {
                cbForRequestPageError(inErr);
                cbForRequestPageError = null;
            }
        }

        /// <summary>
        /// Asks the server to render a page with offset and scale. The bytes go to inCompleteCb,
        /// while OnOpenPdfPageIndexComplete only logs a text reply.
        /// </summary>
        public void RequestPdfPageIndex(WebRequestDownloadComplete inCompleteCb, NORVATECDisplayPdfParam inParam)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][RequestPdfPageIndex] move x : " + inParam.moveX + ", move y : " + inParam.moveY + ", scale : " + inParam.scaleX);
            var helper = new VrMeetingWebServiceHelper();

            var filePdfData = new FilePdfInputData();
            // The full app version is sent with the request.
            filePdfData.version = Version.GetFullVersion();
            filePdfData.filepath = fileData.name;
            filePdfData.underFolder = fileData.underFolder;
            filePdfData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // HACK : directly use displayParam here instead of previous fileData
            filePdfData.PageIndex = inParam.pageIndex;
            // Only scaleX is sent, so the server gets one uniform scale and scaleY is used only
            // locally in UpdateImagePosAndSize.
            filePdfData.moveX = inParam.moveX;
            filePdfData.moveY = inParam.moveY;
            // ADD scale parameter
            filePdfData.scale = inParam.scaleX;

            // With no local user, the literal "1" is sent as the user ID.
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                filePdfData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][RequestPdfPageIndex] Unable to get user ID");
                filePdfData.Uid = "1";
            }
            helper.OpenPdfPageIndexRequest(filePdfData
                , inCompleteCb
                , OnOpenPdfPageIndexComplete
                , OnOpenPdfPageIndexError);
        }

        private void OnOpenPdfPageIndexComplete(string inStr)
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenPdfPageIndexComplete] inStr: " + inStr);
        }

        private void OnOpenPdfPageIndexError(string inStr)
        {
            // Reports the error to the caller once, then always raises a FileRequestErrorEvent.
            Debug.LogError("[NORVATECFileDisplayerForPdf][OnOpenPdfPageIndexError] Err: " + inStr);
            if (null != cbForRequestPageError)
            {
                cbForRequestPageError(inStr);
                cbForRequestPageError = null;
            }

            EventBus.TriggerEvent(new FileRequestErrorEvent(""));
        }


        /// <summary>
        /// Decodes a downloaded page, downsizes it, fits the image rect, applies position and
        /// scale, then notifies the caller.
        /// </summary>
        private void OnPdfPageIndexImageComplete(byte[] inData, string inFilename)
        {
            // Downloads can finish after OnDestroy has released the textures and image, so they
            // are dropped here.
            if (isDestroyed)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] The parent gameObject was destroyed, no need to execute the callback");
                return;
            }

            Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] File size : " + (null != inData ? inData.Length : 0) + ", file name : " + inFilename);

            // Empty or null data skips decoding, but the complete callback still fires and the
            // retry counter is reset.
            if (null != inData && inData.Length > 0)
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] Try to load as texture");
                // Counting starts only once a page is already shown, so the first page never
                // triggers a release.
                if (null != currentTexture)
                {
                    // has bug on iOS old device, less GC for 4k textures
                    loadPageCounter++;
                    var isLast4kPage = false;
                    if(null != tempBufferTex)
                    {
                        // Checks the buffer's size from the previous page, before the new bytes
                        // are decoded. A width of 3840 or more selects the 4K threshold.
                        isLast4kPage = tempBufferTex.width >= 3840;
                    }
                    var needToClearAllPageCache = false;
                    if(isLast4kPage)
                    {
                        needToClearAllPageCache = loadPageCounter >= gcForEvery4kPages;
                    }
                    else
                    {
                        needToClearAllPageCache = loadPageCounter >= gcForEveryNon4kPages;
                    }
                    if (needToClearAllPageCache)
                    {
                        Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] Previous page existed, release it");
                        loadPageCounter = 0;
                        // When no resize happened, both fields hold the same texture, so only
                        // currentTexture is destroyed to avoid destroying it twice.
                        if (null != tempBufferTex && tempBufferTex != currentTexture)
                        {
                            Destroy(tempBufferTex);
                        }
                        Destroy(currentTexture);
                        currentTexture = null;
                        tempBufferTex = null;
                    }
                }

                // A 2x2 ARGB32 texture with mipmaps is only a placeholder; LoadImage sets the real
                // size.
                if(null == tempBufferTex)
                {
                    tempBufferTex = new Texture2D(2, 2, TextureFormat.ARGB32, true);
                    Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] Create a texture buffer");
                }
                tempBufferTex.name = "PdfTempBufferTex_" + inFilename;
                // LoadImage replaces both size and pixels. If currentTexture is this same buffer,
                // the page on screen changes with it.
                tempBufferTex.LoadImage(inData);
                tempBufferTex.anisoLevel = anisotropicLevel;
                tempBufferTex.mipMapBias = mipmapBias;
                Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] buffer texture width : " + tempBufferTex.width + ", height : " + tempBufferTex.height);

                // might download 0x0 texture, try it again if so
                if (tempBufferTex.width <= 8 && tempBufferTex.height <= 8)
                {
                    // Up to two re-downloads. The first and second small results each call
                    // ShowPdfPage again; a third resets the counter and shows the small texture.
                    if (downloadTexAgainBecauseSizeCounter < 2)
                    {
                        downloadTexAgainBecauseSizeCounter++;
                        Debug.LogError("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] The texture size is too small, the file might be corrupt, download it again");
                        ShowPdfPage();
                        return;
                    }
                    else
                    {
                        Debug.LogError("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] Re-download too many times, downloadTexAgainBecauseSizeCounter : " + downloadTexAgainBecauseSizeCounter);
                        downloadTexAgainBecauseSizeCounter = 0;
                    }
                }

                int newWidth = 0;
                int newHeight = 0;
                
                // Limits the page to the size allowed by the current visual quality, keeping its
                // aspect ratio.
                DetermineNewSize(tempBufferTex.width, tempBufferTex.height, out newWidth, out newHeight);
                Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] Will resize the texture to new width : " + newWidth + ", new height :" + newHeight);

                // A resize gives a separate texture; otherwise the buffer itself is displayed and
                // shared by both fields.
                if (tempBufferTex.width != newWidth
                    || tempBufferTex.height != newHeight)
                {
                    currentTexture = ResizeTexture(tempBufferTex, newWidth, newHeight, "PdfTempRenderTex");
                }
                else
                {
                    currentTexture = tempBufferTex;
                }

                currentTexture.anisoLevel = anisotropicLevel;
                currentTexture.mipMapBias = mipmapBias;

                // adjust rect transform
                float texRatio = (float)currentTexture.height / (float)currentTexture.width;
                float origRatio = (float)origImgHeight / (float)origImgWidth;
                
                // Fits the page inside the original box. With a 850x500 box (ratio 0.588), a
                // 2048x2896 page (ratio 1.414) fits by height to 353.6x500, and a 2048x1152 page
                // (ratio 0.5625) fits by width to 850x478.1.
                if(texRatio > origRatio)
                {
                    float ratio = origImgHeight / currentTexture.height;
                    displayImg.rectTransform.sizeDelta = new Vector2(currentTexture.width * ratio, origImgHeight);
                }
                else
                {
                    float ratio = origImgWidth / currentTexture.width;
                    displayImg.rectTransform.sizeDelta = new Vector2(origImgWidth, currentTexture.height * ratio);
                }
                
                // Pivot at the centre, 100 pixels per unit, and a full-rect mesh so the whole
                // texture is drawn.
                displayImg.sprite = Sprite.Create(currentTexture, 
                    new Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f,0.5f), 100, 0, SpriteMeshType.FullRect);
                Debug.Log("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] currentTexture w : " + currentTexture.width + ", h : " + currentTexture.height + ", ratio :  " + ((float)currentTexture.width/ (float)currentTexture.height).ToString());

                // Position and scale are applied after sizeDelta, so the scale multiplies the
                // fitted size.
                if (null != displayParam)
                {
                    UpdateImagePosAndSize(displayParam.moveX, displayParam.moveY, displayParam.scaleX, displayParam.scaleY);
                }
                else
                {
                    Debug.LogError("[NORVATECFileDisplayerForPdf][OnPdfPageIndexImageComplete] displayParam is null");
                }
            }

            // Fires with null on every pass that gets this far, including the one with empty data.
            // The callback is not cleared.
            if (null != cbForRequestPageComplete)
            {
                cbForRequestPageComplete(null);
            }

            // Reset after a finished pass so that the next page gets two retries of its own.
            downloadTexAgainBecauseSizeCounter = 0;
        }

        void OnDestroy()
        {
            // Cancels the tracked download, then releases both textures, with no double destroy
            // when they are the same object.
            if(null != downloadFromUrlCoroutine)
            {
                var helper = new VrMeetingWebServiceHelper();
                helper.CancelDownloadImmediately(downloadFromUrlCoroutine);
                downloadFromUrlCoroutine = null;
            }

            if(null != tempBufferTex)
            {
                DestroyImmediate(tempBufferTex);
                tempBufferTex = null;
            }
            if(null != currentTexture)
            {
                DestroyImmediate(currentTexture);
                currentTexture = null;
            }
            // Set last, so any callback that arrives afterwards sees it and returns.
            isDestroyed = true;
        }

        /// <summary>
        /// This will be call from OnClick()
        /// </summary>
        public void OnOpenBtnClick()
        {
            Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick]");
            // Packages the file data for the content window created through the event bus.
            var dataPkg = new NORVATECPdfDataPackage(fileData);
            NORVATECPanelFileBrowserController fileBrowser = null;
            if(null != parentPanelGameObject)
            {
                fileBrowser = parentPanelGameObject.GetComponent<NORVATECPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] No parentPanelGameObject");
            }
            // A dragging browser is dropped first, so the new window starts a new stack instead of
            // joining the drag.
            if (null != fileBrowser && fileBrowser.StatusBar.IsDragging())
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                fileBrowser.StatusBar.StopDragging();
            }

            // In non-VR mode with a parent panel, an empty object is placed 1 unit in front of the
            // view camera and its pose is used for the new window.
            if (VRSystem.instance.IsNonVRMode && null != parentPanelGameObject)
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] Create content window in specific transform in viewer mode.");
                var windowGO = new GameObject();
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(windowGO.transform, 1f);
                EventBus.TriggerEvent(new NORVATECCreatePdfFileWindowEvent(Hand.RIGHT, dataPkg, windowGO.transform.position, windowGO.transform.rotation, false));
            }
            else
            {
                // desktop : open new pdf stack under file browser
                EventBus.TriggerEvent(new NORVATECCreatePdfFileWindowEvent(Hand.RIGHT, parentPanelGameObject, dataPkg));
            }

            // Checked again after opening, since this window may have reached the private PDF
            // limit.
            if (ManagerComponent<VRMeetingNORVATECContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] Over limit, disable the open button");
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }

            // The parent is closed only when it has a file browser component; otherwise only an
            // error is logged.
            if(null != fileBrowser)
            {
                Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] Try to close file browser when open a content window");
                fileBrowser.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] parentPanelGameObject is not a file browser");
            }

            Debug.Log("[NORVATECFileDisplayerForPdf][OnOpenBtnClick] Send telemetry");
            EventBus.TriggerEvent(new TelemetryOpenFileRequestEvent(FileType.Pdf));
        }

        /// <summary>
        /// Linear search for the first blob entry whose idx equals inIndex. Returns an empty string
        /// when there are no blob URLs or no match.
        /// </summary>
        public string GetUrlByPageIndex(int inIndex)
        {
            if(null == fileData.blobData || null == fileData.blobData.blobServiceURL)
            {
                return string.Empty;
            }

            for(var i = 0; i < fileData.blobData.blobServiceURL.Length; ++i)
            {
                if(fileData.blobData.blobServiceURL[i].idx == inIndex)
                {
                    return fileData.blobData.blobServiceURL[i].url;
                }
            }
            return string.Empty;
        }

        private string PathProcess(string p_path)
        {
            // Turns backslashes into forward slashes, so paths built on Windows match the
            // separator used elsewhere.
            return p_path.Replace('\\', '/');
        }

        public Texture2D GetTexture()
        {
            return currentTexture;
        }

        /// <summary>
        /// Returns 1 rather than 0 when no image is set, so callers can divide by it.
        /// </summary>
        public float GetCurrentImgRectWidth()
        {
            if (null != displayImg)
            {
                return displayImg.rectTransform.sizeDelta.x;
            }
            else
            {
                return 1;
            }
        }

        public float GetCurrentImgRectHeight()
        {
            if (null != displayImg)
            {
                return displayImg.rectTransform.sizeDelta.y;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Cached on first use by UpdateImagePosAndSize.
        /// </summary>
        RectTransform imgRectTrans;

        /// <summary>
        /// Sets the local x/y position and x/y scale of the image and keeps its existing z values.
        /// </summary>
        public void UpdateImagePosAndSize(float inX, float inY, float inScaleX, float inScaleY)
        {
            if (null == displayImg)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][UpdateImagePosAndSize] displayImg is null");
                return;
            }

            if (null == imgRectTrans)
            {
                imgRectTrans = displayImg.GetComponent<RectTransform>();
            }
            if (null == imgRectTrans)
            {
                Debug.LogError("[NORVATECFileDisplayerForPdf][UpdateImagePosAndSize] imgRectTrans is null");
                return;
            }

            if (null != imgRectTrans)
            {
                imgRectTrans.localPosition = new Vector3(inX, inY, imgRectTrans.localPosition.z);
                imgRectTrans.localScale = new Vector3(inScaleX, inScaleY, imgRectTrans.localScale.z);
            }
        }

        /// <summary>
        /// Disabling and then enabling the Image makes the UI system rebuild and redraw it.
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
        /// Computes an aspect-preserving size within the limit for the visual quality. Outputs
        /// equal the input when it already fits.
        /// </summary>
        private void DetermineNewSize(int inWidth, int inHeight, out int newWidth, out int newHeight)
        {
            float maxWidth = 2048;
            float maxHeight = 2048;
            // High allows 7680x4320, Mid 3840x2160, and Low or any other value 2048x2048.
            if (NORVATECSettingsUtils.GetVisualQuality() == VisualQuality.High)
            {
                maxWidth = 7680;
                maxHeight = 4320;
            }
            else if (NORVATECSettingsUtils.GetVisualQuality() == VisualQuality.Mid)
            {
                maxWidth = 3840;
                maxHeight = 2160;
            }
            else if (NORVATECSettingsUtils.GetVisualQuality() == VisualQuality.Low)
            {
                maxWidth = 2048;
                maxHeight = 2048;
            }
            else
            {
                newWidth = inWidth;
                newHeight = inHeight;
            }

            // A side over its limit is clamped and the other side scaled by the same factor. With
            // Low quality, 3000x1000 becomes 2048x682.
            if (inWidth > maxWidth)
            {
                if (inHeight > maxHeight)
                {
                    // When both sides are over, the side with the larger overshoot wins. With Mid
                    // quality, 5000x3000 gives 1.302 against 1.389, so the height is clamped and
                    // the result is 3600x2160.
                    if (inWidth / maxWidth > inHeight / maxHeight)
                    {
                        newWidth = (int)maxWidth;
                        newHeight = (int)(inHeight * (maxWidth / inWidth));
                        return;
                    }
                    else
                    {
                        newWidth = (int)(inWidth * (maxHeight / inHeight));
                        newHeight = (int)maxHeight;
                        return;
                    }
                }
                else
                {
                    newWidth = (int)maxWidth;
                    newHeight = (int)(inHeight * (maxWidth / inWidth));
                    return;
                }
            }
            else
            {
                if (inHeight > maxHeight)
                {
                    newWidth = (int)(inWidth * (maxHeight / inHeight));
                    newHeight = (int)maxHeight;
                    return;
                }
                else
                {
                    newWidth = inWidth;
                    newHeight = inHeight;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Holds an x/y position and a separate scale for each axis, all set in one constructor call.
    /// </summary>
    public class NORVATECDisplayPicParam
    {
        public float x;
        public float y;
        public float scaleX;
        public float scaleY;

        public NORVATECDisplayPicParam(float inX, float inY, float inScaleX, float inScaleY)
        {
            x = inX;
            y = inY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }
    }
}
