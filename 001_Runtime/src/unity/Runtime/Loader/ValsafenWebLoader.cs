/*
 * Reads byte ranges of a remote file over HTTP, retrying failed requests and capping how many run
 * at once across all instances through shared static state. Each successful ranged read is logged
 * in a shared list and byte total. That log is posted as a JSON report to a URL built from the
 * file's host, either when the total passes a size cap or from a loop that starts after the first
 * successful read and calls Close every interval while the player runs. Only a successful Close
 * resets the log.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Valsafen;
using Localization;

namespace ModelLoading
{
    internal class WebAssetCache : DataSource {
        /// <summary>
        /// Assigned to UnityWebRequest.timeout, which counts seconds; a request that runs longer
        /// fails, and the read is retried.
        /// </summary>
        internal static readonly int requestTimeoutSeconds = 40; //seconds
        /// <summary>
        /// Total attempts per ReadRange call, including the first, so at most ten requests are made
        /// before null is returned.
        /// </summary>
        internal static readonly int maxRetries = 10;
        internal static readonly int retryDelayMilliseconds = 1000;
        /// <summary>
        /// Permits in the shared semaphore: at most 20 range requests are in flight across all
        /// instances, and further callers wait for a slot.
        /// </summary>
        internal static readonly int maxConcurrency = 20;
        internal static readonly int statsIntervalSeconds = 60;
        /// <summary>
        /// 1024 * 1024 * 100 = 104,857,600 bytes; once the logged total exceeds this, DoReadAsync
        /// calls Close right away instead of waiting for the loop.
        /// </summary>
        internal static readonly long maxCacheBytes = 1024 * 1024 * 100; //100 mb threshold
        private readonly string url;
        private string backendUpdateUrl;
        /// <summary>
        /// Static, so the first read to return data starts the loop, and later reads on any
        /// instance see it as already started.
        /// </summary>
        private static bool backendUpdateLoopStarted = false;
        /// <summary>
        /// Keeps Close from sending a second report while one is still in flight; it is cleared
        /// once the post finishes.
        /// </summary>
        private static bool backendUpdateRequestIsOngoing = false;

        /// <summary>
        /// Counts reads that are waiting for or holding a download slot; it is raised before the
        /// semaphore wait.
        /// </summary>
        private static Valsafen.AsyncCounter concurrentDownloadCounter = new AsyncCounter();
        private static SemaphoreSlim concurrentDownloadSemaphore = new SemaphoreSlim(maxConcurrency, maxConcurrency);
        private static UnityEngine.WaitForSeconds backendUpdateWaitTime;

        /// <summary>
        /// Shared by all instances; the byte total and entry list grow until a report post
        /// succeeds, then both are reset.
        /// </summary>
        private static System.Int64 totalTransferredBytes = 0;
        private static System.Collections.Generic.List<CacheEntry> analyticsList = new System.Collections.Generic.List<CacheEntry>();
        /// <summary>
        /// Marks the source as loaded at once because data is fetched per range on demand; the
        /// report URL is formatted from the scheme and authority of the given URL.
        /// </summary>
        public WebAssetCache(string streamingAssetPath){
            this.url = streamingAssetPath;
            SetPath(streamingAssetPath);
            SetIsLoaded(true);
            backendUpdateWaitTime = new UnityEngine.WaitForSeconds(statsIntervalSeconds);
            string domain = GetDomain(streamingAssetPath);
            backendUpdateUrl = string.Format(StringResources.DecodedString179(), domain);
        }
        /// <summary>
        /// Each attempt holds a semaphore slot only for the request itself, so the pause between
        /// attempts doesn't block other readers. WaitAsync and Task.Delay throw
        /// OperationCanceledException when the token is cancelled.
        /// </summary>
        public override async Task<byte[]> ReadRange(long offset, long length, CancellationToken cancellationToken){
            byte[] result = null;
            for (int attempt = 0; attempt < maxRetries && result == null; attempt++)
            {
                concurrentDownloadCounter.Increment();
                await concurrentDownloadSemaphore.WaitAsync(cancellationToken);
                try {
                    result = await DoReadAsync(offset, length, cancellationToken);
                    // A request that finishes after cancellation is discarded.
                    if(cancellationToken.IsCancellationRequested)
                        return null;
                }
                finally {
                    concurrentDownloadCounter.Decrement();
                    concurrentDownloadSemaphore.Release();
                }
        
                // Failed attempts wait a second before the next try, except on WebGL, where no
                // delay is used.
                if (result == null && Application.platform != RuntimePlatform.WebGLPlayer)
                    await Task.Delay(retryDelayMilliseconds, cancellationToken);
            }
            
            // Only a result longer than two bytes starts the loop, matching the size filter that
            // DoReadAsync applies to the log.
            if (!backendUpdateLoopStarted && result != null && result.Length > 2) {
                backendUpdateLoopStarted = true;
                // The loop task isn't awaited, so ReadRange returns while it keeps running.
                StartBackendUpdateLoopAsync();
            }

            return result;
        }

        /// <summary>
        /// Sends one ranged request and returns its body, or null on cancellation, a request error,
        /// or any status other than 206 Partial Content.
        /// </summary>
        private async Task<byte[]> DoReadAsync(long offset, long length, CancellationToken cancellationToken){
            using (UnityWebRequest request = new UnityWebRequest(this.url, StringResources.DecodedString186(), new DownloadHandlerBuffer(), null)) {
                // The header value uses inclusive byte indices: offset 100 and length 50 give 100
                // and 149.
                request.SetRequestHeader(StringResources.DecodedString197(), string.Format(StringResources.DecodedString198(), offset, offset + length - 1));
                request.SetRequestHeader(StringResources.DecodedString199(), StringResources.DecodedString200());
                request.timeout = requestTimeoutSeconds;
                bool aborted = false;
                // On cancellation, the callback aborts and flags the request only when
                // responseCode isn't -1; any exception thrown inside it is swallowed.
                cancellationToken.Register(() => {
                    try {
                        if (request != null && request.responseCode != -1){
                            aborted = true;
                            request?.Abort();
                        }
                    } catch{}
                });
                if(!aborted && !cancellationToken.IsCancellationRequested)
                    await request.SendWebRequest();
                if(aborted)
                    return null;
                if(cancellationToken.IsCancellationRequested)
                    return null;
                if(request.error != null || request.responseCode != 206){
                    return null;
                }
                // Only reads longer than two bytes made in play mode are logged; endOffset is the
                // same inclusive last index that was sent in the header.
                if(Application.isPlaying && length>2){
                    analyticsList.Add( new CacheEntry(){
                        length = length,
                        timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                        offset = offset,
                        endOffset = offset + length -1
                    });
                    totalTransferredBytes += length;
                    // Close isn't awaited here; it posts in the background and returns false
                    // straight away if a report is already in flight.
                    if(totalTransferredBytes > maxCacheBytes)
                        Close();
                }
                return request.downloadHandler.data;
            }
        }
        /// <summary>
        /// Returns the scheme, host and any non-default port of the URL, or logs an error and
        /// returns null when the URL can't be parsed.
        /// </summary>
        private string GetDomain(string url){
            try{
                var uri = new System.Uri(url);
                return uri.GetLeftPart(UriPartial.Authority);
            } catch (System.UriFormatException exception){
                Debug.LogError(StringResources.DecodedString180() + exception.Message);
                return null;
            }
        }
        /// <summary>
        /// Marked serializable, with public fields, so JsonUtility can write these classes into the
        /// report body.
        /// </summary>
        [Serializable]
        private class CacheReport{
            public string url;
            public List<CacheEntry> entries;
        }
        [Serializable]
        private class CacheEntry{
            public System.Int64 length;
            public System.Int64 timestamp;
            public System.Int64 offset;
            public System.Int64 endOffset;
        }
        /// <summary>
        /// Returns true when not in play mode or when the post succeeds. Returns false when nothing
        /// is logged, a report is already in flight or the post fails; in each of these cases the
        /// log is kept for a later attempt.
        /// </summary>
        public override async Task<bool> Close(){
            if(!Application.isPlaying)
                return true;
            if(totalTransferredBytes <= 0)
                return false;
            
            if(backendUpdateRequestIsOngoing){
                Debug.Log(StringResources.DecodedString201());
                return false;
            }
            backendUpdateRequestIsOngoing = true;
            string json = UnityEngine.JsonUtility.ToJson(new CacheReport(){
                url = url,
                entries = analyticsList
            });
            UnityWebRequest uwr = new UnityWebRequest(backendUpdateUrl, StringResources.DecodedString202());
            byte[] bytes = new System.Text.UTF8Encoding().GetBytes(json);
            uwr.uploadHandler = new UploadHandlerRaw(bytes);
            uwr.SetRequestHeader(StringResources.DecodedString203(), StringResources.DecodedString204());
            uwr.downloadHandler = new DownloadHandlerBuffer();

            var request = uwr.SendWebRequest();
            
            // Polls the operation and yields on each pass instead of awaiting it.
            while(!request.isDone){
                await Task.Yield();
            } 
            backendUpdateRequestIsOngoing = false;
            // Only a successful post resets the byte total and the list; after a failure they keep
            // growing and are sent again on the next call.
            if(uwr.result == UnityWebRequest.Result.Success) {
                totalTransferredBytes = 0;
                analyticsList.Clear();
                return true;
            }
            else {
                Debug.LogWarning(StringResources.DecodedString205() + uwr.error);
                return false;
            }
        }
        /// <summary>
        /// Calls Close every statsIntervalSeconds while the player is playing; Close's own checks
        /// skip intervals that have nothing logged or a post still running.
        /// </summary>
        async Task StartBackendUpdateLoopAsync(){
            while(Application.isPlaying){
                await Task.Delay(statsIntervalSeconds * 1000);
                await Close();
            }
        }
    }
}
