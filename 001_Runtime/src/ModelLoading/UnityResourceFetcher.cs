/*
 * Downloads a whole file from a URL into memory and serves byte ranges from that buffer. The
 * constructor starts the download at once. ReadRange waits for it, restarts it under a one-slot
 * semaphore if it failed or returned no data, then copies the requested slice. Cancelling aborts
 * the in-flight web request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Localization;
using Valsafen;


namespace ModelLoading {
  internal class CachedDownloader : DataSource {
    private readonly string fileUrl;
    private Task<byte[]> downloadTask;
    private readonly SemaphoreSlim downloadingSemaphore = new SemaphoreSlim(1, 1);


    public CachedDownloader(string fileUrl, CancellationToken cancellationToken) {
      this.fileUrl = fileUrl;
      SetPath(fileUrl);
      this.downloadTask = FetchAsync(cancellationToken);
    }


    public async Task<byte[]> FetchAsync(CancellationToken cancellationToken) {
      UnityWebRequestAsyncOperation request;
      using (var www = new UnityWebRequest(this.fileUrl, StringResources.DecodedString186(), new DownloadHandlerBuffer(), null)) {
        request = www.SendWebRequest();
        // Aborts only an unfinished request.
        cancellationToken.Register(() => {
          if (request != null && request.webRequest != null && !request.isDone)
            request.webRequest.Abort();
        });
        await request;
        // A request error yields null instead of throwing, and ReadRange treats that as a failed
        // download.
        return www.error != null ? null : www.downloadHandler.data;
      }
    }


    public override async Task<byte[]> ReadRange(long offset, long length, CancellationToken cancellationToken) {
      byte[] streamData = new byte[length];
      cancellationToken.ThrowIfCancellationRequested();
      if (this.downloadTask != null) {
        var result = await downloadTask.WithCancellation(cancellationToken);
      }
      cancellationToken.ThrowIfCancellationRequested();
      // Only one caller at a time may restart a download, so later callers see the new task.
      await downloadingSemaphore.WaitAsync(cancellationToken);

      try {
        if (this.downloadTask == null || downloadTask != null && !downloadTask.IsCompletedSuccessfully || downloadTask.Result == null) {
          this.downloadTask = FetchAsync(cancellationToken);
          var result = await downloadTask.WithCancellation(cancellationToken);
        }
      }
      finally {
        downloadingSemaphore.Release();
      }

      byte[] data;
      // Returns null rather than throwing when even the retry produced no data.
      if (downloadTask == null || downloadTask != null && !downloadTask.IsCompletedSuccessfully || downloadTask.Result == null) {
        return null;
      }
      else {
        data = this.downloadTask.Result;
        if(data == null) {
          return null;
        }
        // With offset 100 and length 50, this copies bytes 100 to 149, and it throws if that range
        // runs past the data.
        Array.Copy(data, offset, streamData, 0, length);
        return streamData;
      }
    }
  }
}
