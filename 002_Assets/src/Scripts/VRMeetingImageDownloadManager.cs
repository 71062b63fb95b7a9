using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Events.Memory;
using VRMeeting.Dialog;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace VRMeeting
{

    public class VRMeetingImageDownloadManager: MonoBehaviour
    {
        public enum ResizeLevel
        {
            DoNotResize = 0, Width_256 = 1, Width_512 = 2
        }

        public class DownloadImageCallbacks
        {
            public System.Action<string, Texture2D /* successCallback */> successCallback;
            public System.Action<string > /* failedCallback */ failedCallback;
            public DownloadImageCallbacks(System.Action<string, Texture2D> successCallback, System.Action<string> failedCallback)
            {
                this.successCallback = successCallback;
                this.failedCallback = failedCallback;
            }
        }

        int maxConcurrentDownloads = 6;
        int maxCachedImageNumber = 50;

        Dictionary<string /* url */ , DownloadImageCallbacks> imageUrlAndDownloadImageCallbacks = new Dictionary<string, DownloadImageCallbacks>();

        public class CachedImageData
        {
            public long downloadTimeMs;
            public Texture2D texture;
        }

        Dictionary<string /* url */, CachedImageData /* texture */> imageUrlAndTexture = new Dictionary<string, CachedImageData>();
        private Queue<DownloadImageRequestData> downloadImageRequestDataQueue = new Queue<DownloadImageRequestData>();
        List<string> downloadingUrl = new List<string>();
        Coroutine downloadImageDispatcherCoroutine;
        bool isDownloading;

        private static VRMeetingImageDownloadManager vRMeetingImageDownloadManager;
        public static VRMeetingImageDownloadManager instance
        {
            get
            {

                if (!vRMeetingImageDownloadManager)
                {
                    vRMeetingImageDownloadManager = FindObjectOfType(typeof(VRMeetingImageDownloadManager)) as VRMeetingImageDownloadManager;

                    if (!vRMeetingImageDownloadManager)
                    {
                        Debug.LogWarning("[VRMeetingImageDownloadManager] There need to be one active VRMeetingImageDownloadManager script on a GameObject in your scene.");
                    }
                }

                return vRMeetingImageDownloadManager;
            }
        }

        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);
        }


        private void OnLowMemoryStatus(LowMemoryStatusEvent inEvent)
        {
            OnLowMemory();
        }

        private void OnLowMemory()
        {
            Debug.LogError("[VRMeetingImageDownloadManager][OnLowMemory] Clear all cache.");

            
            imageUrlAndTexture.Clear();

            OpenLowMemoryDialog();

        }

        private const float lowMemoryDialogCDTime = 5f;
        private float lowMemoryDialogCDTimeStamp = 0.0f;

        private void OpenLowMemoryDialog()
        {
            if( lowMemoryDialogCDTimeStamp <= Time.time)
            {
                VRMeetingDialogManager.instance.OpenDialog("DialogOptionOk", VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.AltatroConfirm, "STRING_MessageMenu_Title_LowMemory", "STRING_MessageMenu_Message_LowMemory", OnLowMemoryDialogConfirmed);
            }
            else
            {
                Debug.Log("[VRMeetingImageDownloadManager][OpenLowMemoryDialog] Low Memory Dialog in CD " +
                    "  lowMemoryDialogCDTimeStamp: " + lowMemoryDialogCDTimeStamp + " Time.time: " + Time.time);
            }
        }

        private void OnLowMemoryDialogConfirmed()
        {
            lowMemoryDialogCDTimeStamp = Time.time + lowMemoryDialogCDTime;

            Debug.Log("[VRMeetingImageDownloadManager][OnLowMemoryDialogConfirmed] lowMemoryDialogCDTimeStamp: " + lowMemoryDialogCDTimeStamp);
        }

        public Texture2D GetTexture(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[VRMeetingImageDownloadManager][GetTexture] Null url.");

                return null;
            }

            CachedImageData cachedImageData = null;

            if (imageUrlAndTexture.TryGetValue(url, out cachedImageData))
            {

                Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Found texture of " + SyncStringUtils.GetHideString(url));

                if (cachedImageData == null)
                {
                     Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Texture is null of " + SyncStringUtils.GetHideString(url));
                     return null;
                }
                else
                {
                    return cachedImageData.texture;
                     
                }
            }

            Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Texture not found of " + SyncStringUtils.GetHideString(url));

            return null;
        }

        public void DownloadImage(string url, ResizeLevel resizeLevel, System.Action<string, Texture2D> successCallback, System.Action<string> failedCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] Null url.");
                return;
            }
            if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] The url is queuing for downloading. " + SyncStringUtils.GetHideString(url));

                imageUrlAndDownloadImageCallbacks[url].successCallback += successCallback;
                imageUrlAndDownloadImageCallbacks[url].failedCallback += failedCallback;

                return;
            }
            else
            {
                imageUrlAndDownloadImageCallbacks.Add(url, new DownloadImageCallbacks(successCallback, failedCallback));
            }

            downloadImageRequestDataQueue.Enqueue(new DownloadImageRequestData(url, resizeLevel));

            if (!isDownloading)
            {
                if (downloadImageDispatcherCoroutine != null)
                {
                    StopCoroutine(downloadImageDispatcherCoroutine);

                    downloadImageDispatcherCoroutine = null;
                }

                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] Start coroutine.");
                downloadImageDispatcherCoroutine = StartCoroutine(DownloadImageDispatcher());
            }
        }

        IEnumerator DownloadImageDispatcher() 
        {
            Debug.Log("[VRMeetingImageDownloadManager][DownloadImageDispatcher] Start");
            isDownloading = true;

            int requestsSent = 0;
            while (downloadImageRequestDataQueue != null && downloadImageRequestDataQueue.Count > 0)
            {
                if (requestsSent < maxConcurrentDownloads)
                {
                    DownloadImageRequestData data = downloadImageRequestDataQueue.Dequeue();

                    StartCoroutine(GetTextureRequest(data.url, data.resizeLevel, (url, texture2D) =>
                    {
                        requestsSent--;
                        Debug.Log(string.Format("[VRMeetingImageDownloadManager][DownloadImageDispatcher][OnSuccess] requestsSent {0}", requestsSent));

                        if (imageUrlAndTexture.ContainsKey(url))
                        {
                            imageUrlAndTexture[url].texture = texture2D;
                            imageUrlAndTexture[url].downloadTimeMs = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
                        }
                        else
                        {
                            CheckCachedImageSize();

                            CachedImageData cachedImageData = new CachedImageData();
                            cachedImageData.downloadTimeMs = System.DateTimeOffset.Now.ToUnixTimeMilliseconds(); ;
                            cachedImageData.texture = texture2D;
                            imageUrlAndTexture.Add(url, cachedImageData);
                        }

                        if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
                        {
                            DownloadImageCallbacks downloadImageCallbacks = imageUrlAndDownloadImageCallbacks[url];

                            if (downloadImageCallbacks != null)
                            {
                                downloadImageCallbacks.successCallback?.Invoke(url, texture2D);
                            }

                            imageUrlAndDownloadImageCallbacks.Remove(url);
                        }

                    }, (url) =>
                    {
                        requestsSent--;
                        Debug.Log(string.Format("[VRMeetingImageDownloadManager][DownloadImageDispatcher][OnFailed] requestsSent {0}", requestsSent));

                        if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
                        {
                            DownloadImageCallbacks downloadImageCallbacks = imageUrlAndDownloadImageCallbacks[url];

                            if (downloadImageCallbacks != null)
                            {
                                downloadImageCallbacks.failedCallback?.Invoke(url);
                            }

                            imageUrlAndDownloadImageCallbacks.Remove(url);
                        }
                    }));

                    requestsSent++;
                    Debug.Log(string.Format("[VRMeetingImageDownloadManager][DownloadImageDispatcher] requestsSent {0}", requestsSent));
                }

                yield return null;
            }

            isDownloading = false;
            Debug.Log("[VRMeetingImageDownloadManager][DownloadImageDispatcher] End");
        }

        IEnumerator GetTextureRequest(string url, ResizeLevel resizeLevel, System.Action<string /* url */, Texture2D /* texture2D */ > successCallback, System.Action<string /* url */ > failedCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] url is null.");
                failedCallback?.Invoke("");
                yield break;
            }

            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][GetTextureRequest] GetTexture " + SyncStringUtils.GetHideString(url));
                yield return uwr.SendWebRequest();

                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Error: " + uwr.error);
                    failedCallback?.Invoke(url);
                    yield break;
                }

                Texture2D texture2D = DownloadHandlerTexture.GetContent(uwr);
                if (texture2D == null)
                {
                    Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Texture is null.");
                    failedCallback?.Invoke(url);
                    yield break;
                }

                if (texture2D.width == 0 || texture2D.height == 0)
                {
                    Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Width or height is 0.");
                    failedCallback?.Invoke(url);
                    yield break;
                }

                string textureName = "";

                if (url.Length > 5)
                {
                    textureName = url.Substring(url.Length - 5);
                }
                else
                {
                    textureName = url;
                }

                switch (resizeLevel)
                {
                    case ResizeLevel.Width_256:
                        {
                            texture2D.name = textureName;

                            int height = (int)(256f / texture2D.width * texture2D.height);

                            Debug.Log(string.Format("[VRMeetingImageDownloadManager][GetTextureRequest] Texture resolution is big ({0}x{1}). Resize to 256x{2}.", texture2D.width, texture2D.height, height));
                            Texture2D resizedTexture2D = ResizeTexture(texture2D, 256, height, textureName);
                            Destroy(texture2D);
                            successCallback?.Invoke(url, resizedTexture2D);
                        }
                        break;
                    
                    case ResizeLevel.Width_512:
                        {
                            texture2D.name = textureName;

                            int height = (int)(512f / texture2D.width * texture2D.height);

                            Debug.Log(string.Format("[VRMeetingImageDownloadManager][GetTextureRequest] Texture resolution is big ({0}x{1}). Resize to 512x{2}.", texture2D.width, texture2D.height, height));
                            Texture2D resizedTexture2D = ResizeTexture(texture2D, 512, height, textureName);
                            Destroy(texture2D);
                            successCallback?.Invoke(url, resizedTexture2D);
                        }
                        break;
                    case ResizeLevel.DoNotResize:
                    default:
                        {
                            texture2D.name = textureName;
                            successCallback?.Invoke(url, texture2D);
                        }
                        break;
                   
                }
            }
        }

        void CheckCachedImageSize()
        {
            if (imageUrlAndTexture.Count > maxCachedImageNumber)
            {
                Debug.Log("[VRMeetingImageDownloadManager][CheckCachedImageSize] Max caches image number reached. Delete oldest one.");

                var min = imageUrlAndTexture.Aggregate((l, r) => l.Value.downloadTimeMs < r.Value.downloadTimeMs ? l : r);

                imageUrlAndTexture.Remove(min.Key);
            }
        }

        Texture2D ResizeTexture(Texture2D inTex2D, int inNewWidth, int inNewHeight, string inTextureName)
        {
            RenderTexture tempRenderTex = new RenderTexture(inNewWidth, inNewHeight, 32);
            tempRenderTex.name = "VRMeetingImageDownloadManager.tempRenderTex";

            RenderTexture.active = tempRenderTex;
            Graphics.Blit(inTex2D, tempRenderTex);

            Texture2D resizedTex2D = new Texture2D(inNewWidth, inNewHeight);
            resizedTex2D.ReadPixels(new Rect(0, 0, inNewWidth, inNewHeight), 0, 0);
            resizedTex2D.Apply();
            resizedTex2D.name = inTextureName;

            Destroy(tempRenderTex);

            return resizedTex2D;
        }

        class DownloadImageRequestData
        {
            public string url;
            public ResizeLevel resizeLevel;
            public DownloadImageRequestData(string url, ResizeLevel resizeLevel)
            {
                this.url = url;
                this.resizeLevel = resizeLevel;
            }
        }
    }
}
