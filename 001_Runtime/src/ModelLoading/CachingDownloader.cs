/*
 * Batches byte requests against a DataSource and completes them later in one pass. RequestBytes
 * answers zero-length and memory-cached keys at once. Otherwise it queues a PendingRequest in
 * m_CachedPacks when the source IsLoaded and the disk cache holds the key, or in m_ReadPacks with
 * its byte range. The returned tasks complete only when FlushAsync runs. It retrieves each disk
 * file once for all keys that share it. It sorts range requests, merges them into runs with gaps
 * of at most 256 KiB, reads each run with one ReadRange call and slices it per request. Every
 * retrieved array also goes into the memory cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Valsafen;
using UnityEngine;

namespace ModelLoading
{
    class CachingDownloader
    {
        /// <summary>
        /// Source for range reads; its IsLoaded flag both gates the disk-cache path in RequestBytes
        /// and is passed to every MemoryInsert.
        /// </summary>
        readonly DataSource m_FileAccess;
        List<PendingRequest> m_ReadPacks = new List<PendingRequest>();
        /// <summary>
        /// Requests the disk cache can answer; their Range is left at its default and only Key is
        /// used.
        /// </summary>
        List<PendingRequest> m_CachedPacks = new List<PendingRequest>();

        public CachingDownloader(DataSource fileAccess)
        {
            m_FileAccess = fileAccess;
        }
        
        /// <summary>
        /// Each list is swapped for a new one before any await, so requests queued while this flush
        /// is running go to the next FlushAsync rather than into the batch being processed.
        /// </summary>
        public async Task FlushAsync(CancellationToken token)
        {
            var packs = new List<Task>();
            var list = m_CachedPacks;
            m_CachedPacks = new List<PendingRequest>();
            foreach (var kv in Separate(list))
            {
                packs.Add(Retrieve(kv.Key, kv.Value, token));
            }
            var files = m_ReadPacks;
            m_ReadPacks = new List<PendingRequest>();
            foreach (var pack in Separate(files, 256 * 1024))
            {
                packs.Add(Retrieve(pack, token));
            }
            
            await Task.WhenAll(packs);
        }
        
        
        /// <summary>
        /// Sorts packs by offset in place and splits them into groups; a request starts a new group
        /// when its offset lies more than margin bytes past the end of the request before it. With
        /// margin 262144, ranges 0+100 and 150000+10 share a group (150000 &lt;= 100+262144), but
        /// an offset of 500000 starts a new one since it exceeds 150010+262144 = 412154. An empty
        /// list yields no groups.
        /// </summary>
        List<List<PendingRequest>> Separate(List<PendingRequest> packs, long margin)
        {
            var dst = new List<List<PendingRequest>>();
            
            //  packの読み込みを最適化
            if (packs.Count > 0)
            {
                //  offset順にsort
                packs.Sort((x, y) => x.Range.Offset.CompareTo(y.Range.Offset));
                
                dst.Add(new List<PendingRequest>());
                dst[0].Add(packs[0]);
                long end = packs[0].Range.Offset + packs[0].Range.Count;
                
                for (int i = 1; i < packs.Count; i++)
                {
                    //  前のpackとの間隔がmarginを超えたらまとめない
                    if (packs[i].Range.Offset > end + margin)
                    {
                        dst.Add(new List<PendingRequest>());
                    }

                    dst[dst.Count - 1].Add(packs[i]);
                    end = packs[i].Range.Offset + packs[i].Range.Count;
                }
            }

            return dst;
        }
        
        
        Dictionary<string, List<PendingRequest>> Separate(List<PendingRequest> packs)
        {
            var dst = new Dictionary<string, List<PendingRequest>>();
            
            //  packの読み込みを最適化
            if (packs.Count > 0)
            {
                foreach (var pack in packs)
                {
                    var key = DownloadingCache.GetDiskFileName(pack.Key);
                    if (!dst.ContainsKey(key))
                    {
                        var tempList = new List<PendingRequest> {pack};
                        dst.Add(key, tempList);
                    }
                    else
                    {
                        dst[key].Add(pack);
                    }
                }
            }

            return dst;
        }

        async Task Retrieve(string key, List<PendingRequest> packs, CancellationToken token)
        {
            var dict = await DownloadingCache.DiskRetrieve(key, token);
            foreach (var pack in packs)
            {
                DownloadingCache.MemoryInsert(pack.Key, dict[pack.Key], m_FileAccess.IsLoaded);
                pack.Completion.SetResult(dict[pack.Key]);
            }
        }
        
        /// <summary>
        /// Reads one span from the first request's offset to the last request's end, so gap bytes
        /// are read too: 1000+200 and 5000+100 give ReadRange(1000, 4100), then slices at 0 and
        /// 4000. A null read completes every request in the group with null and caches nothing.
        /// </summary>
        async Task Retrieve(List<PendingRequest> packs, CancellationToken token)
        {
            var offset = packs[0].Range.Offset;
            var end = packs[packs.Count -1].Range.Offset + packs[packs.Count -1].Range.Count;

            var bytes = await m_FileAccess.ReadRange(offset, end - offset, token);
            if (bytes == null)
            {
                packs.ForEach(pack => pack.Completion.SetResult(null));
                return;
            }
            offset = packs[0].Range.Offset;
            foreach (var pack in packs)
            {
                token.ThrowIfCancellationRequested();
                
                var startPos = pack.Range.Offset - offset;
                var retrieved = new byte[pack.Range.Count];
                Array.Copy(bytes, startPos, retrieved, 0, pack.Range.Count);
                
                DownloadingCache.MemoryInsert(pack.Key, retrieved, m_FileAccess.IsLoaded);
                pack.Completion.SetResult(retrieved);
            }
        }

        public Task<byte[]> RequestBytes(FileRequest request, string filePath)
        {
            if (request.Count == 0)
            {
                return Task.FromResult(new byte[] { });
            }

            if (DownloadingCache.MemoryContains(filePath))
            {
                return Task.FromResult(DownloadingCache.MemoryRetrieve(filePath));
            }

            if (m_FileAccess.IsLoaded && DownloadingCache.DiskContains(filePath))
            {
                var pack = new PendingRequest();
                pack.Completion = new TaskCompletionSource<byte[]>();
                pack.Key = filePath;
                m_CachedPacks.Add(pack);
                return pack.Completion.Task;
            }
            
            var p = new PendingRequest();
            p.Range = request;
            p.Completion = new TaskCompletionSource<byte[]>();
            p.Key = filePath;
            m_ReadPacks.Add(p);

            return p.Completion.Task;
        }
        
        /// <summary>
        /// The cache key appends location.Type to filePath, so different types at one path are
        /// cached apart.
        /// </summary>
        public Task<byte[]> RequestBytesFor(AssetLocation location, string filePath)
        {
            return RequestBytes(new FileRequest(location.Offset, location.Count), filePath + location.Type);
        }

        class PendingRequest
        {
            public FileRequest Range;
            public TaskCompletionSource<byte[]> Completion;
            public string Key;
        }
    }
}
