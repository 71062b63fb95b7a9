/*
 * Keeps downloaded byte arrays in a two-level cache. A size-capped memory store hands each evicted
 * entry to a disk store, which batches entries into chunk files under the app's persistent data
 * folder. Both levels evict through a use-count queue: every insert or read enqueues the key and
 * bumps its count, and trimming dequeues and decrements until a count reaches zero. The disk level
 * keeps two indexes, hashed key to chunk file and chunk file to its ordered entry lengths, and
 * saves them as two binary files so InitDiskCache can reload them in a later run. Until
 * InitDiskCache enables it, the disk level stores and finds nothing, and CheckAndWriteMeta saves
 * the index only on its first call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ModelLoading;
namespace Valsafen
{

    public static class DownloadingCache
    {
         /// <summary>
         /// Upper bound in bytes on the summed length of memory entries; Insert also skips any
         /// single array whose length is not below it, so 0 turns the memory level off.
         /// </summary>
         public static long MaxMemoryCacheSize { get; set; }
         public static long MaxDiskCacheSize { get; set; }
         /// <summary>
         /// A pending disk batch is written once its buffered byte count goes strictly above this
         /// value, so one chunk file can exceed it by up to one entry's length.
         /// </summary>
         public static long MaxDiskChunkSize { get; set; }
         /// <summary>
         /// Creates the shared hub and sets default caps; on WebGL only the memory cap is set, to
         /// 0, so the disk caps stay 0 until Initialize sets them.
         /// </summary>
         static DownloadingCache()
         {
             Local = new CacheHub(new ModelLoading.WallClock());
             if (Application.platform == RuntimePlatform.WebGLPlayer)
             {
                 MaxMemoryCacheSize = 0;
             }
             else
             {
                 MaxMemoryCacheSize = 50 * 1024 * 1024L;//50MB
                 MaxDiskChunkSize = 4 * 1024 * 1024L;//4MB
                 MaxDiskCacheSize = 512 * 1024 * 1024L;//512MB 
             }
         }
        #region _____________ class ____________
        /// <summary>
        /// One cached array with its use count; the count matches how many times its key currently
        /// sits in MemoryCache's queue, and DiskEnabled decides whether eviction passes it on to
        /// disk.
        /// </summary>
        internal class MemoryEntry
        {
           internal string Key;
           internal byte[] Data;
           internal int ReferenceCount;
           internal bool DiskEnabled;
        }
        /// <summary>
        /// Wires the two levels together: the memory store's eviction callback is the disk store's
        /// QueueChunk, so data reaches disk only by being evicted from memory.
        /// </summary>
        internal class CacheHub
        {
             internal MemoryCache MemoryStore;
             internal DiskCache DiskStore;
            internal CacheHub(TimeSource system)
             {
                 DiskStore = new DiskCache(Path.Combine(Application.persistentDataPath, @"_DownloadingCache_"), system);
                 MemoryStore = new MemoryCache(DiskStore.QueueChunk);
             }
        }
        internal class DiskCache : IDisposable
        {
            private readonly string _cacheDir;
            private readonly TimeSource _system;
            /// <summary>
            /// Buffer size for the async FileStreams that read and write chunk files.
            /// </summary>
            private const int FileBufferSize = 20 * 1024 * 1024;
            /// <summary>
            /// Minimum number of seconds between index saves triggered by writes or deletions.
            /// </summary>
            internal const int CleanupIntervalSeconds = 60;
            /// <summary>
            /// Plain names of the two index files, hashed like any other key to get their file
            /// names, so Initialize can tell them apart from chunk files.
            /// </summary>
            private const string DiskFileMapsName = "m_diskFileMaps";
            private const string DiskChunkDictName = "m_diskChunkDict";
            private bool _disposed;
            private bool _enableDiskCache;
            private bool _inited;
            /// <summary>
            /// Keeps its default value when Initialize had to create the folder, so the first timed
            /// check after that saves the index at once.
            /// </summary>
            private DateTime _lastMetaWriteTime;
            private long _totalDiskCacheSize;
            /// <summary>
            /// Concatenated data of entries waiting to be written as one chunk file, in the same
            /// order as _toWriteMap.
            /// </summary>
            private readonly List<byte> _toWriteSizeCache = new List<byte>();
            private readonly List<ChunkInfo> _toWriteMap = new List<ChunkInfo>();
            /// <summary>
            /// Hashed entry key to the chunk file holding its bytes.
            /// </summary>
            private readonly Dictionary<string, string> _diskFileMaps = new Dictionary<string, string>();
            /// <summary>
            /// Chunk file name to its entries in the order their bytes appear; an entry's offset is
            /// the sum of the lengths before it.
            /// </summary>
            private readonly Dictionary<string, List<ChunkInfo>> _diskFileChunks = new Dictionary<string, List<ChunkInfo>>();
            /// <summary>
            /// Use count per chunk file; every increment is paired with an enqueue in the next
            /// field and every decrement with a dequeue, so a count equals the file's occurrences
            /// in the queue.
            /// </summary>
            private readonly Dictionary<string, int> _diskFileChunkRef = new Dictionary<string, int>();
            private readonly Queue<string> _diskFileChunkRefQueue = new Queue<string>();
            private readonly SHA1CryptoServiceProvider _sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
            [Serializable]
            private class ChunkInfo
            {
                public string Key;
                public int Length;
            }

            internal DiskCache(string cacheDir, TimeSource system)
            {
                _cacheDir = cacheDir ?? throw new ArgumentNullException("cacheDir");
                _system = system ?? throw new ArgumentNullException("system");
            }

            #region _____________ public ____________

            /// <summary>
            /// Only the first call has an effect. With disk off it returns before touching the disk
            /// caps or the folder, and a newly created folder has no index to load.
            /// </summary>
            public void Initialize(int memoryCacheSizeInMB, bool enableDiskCache, int diskCacheSizeInMB)
            {
                if (_inited)
                {
                    return;
                }
                _inited = true;
                //memory cache
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    MaxMemoryCacheSize = 0;
                }
                else
                {
                    MaxMemoryCacheSize = memoryCacheSizeInMB * 1024 * 1024L;
                }
                //disk cache
                _enableDiskCache = enableDiskCache;
                if (!enableDiskCache)
                    return;
                MaxDiskChunkSize = 4 * 1024 * 1024L;//4MB
                MaxDiskCacheSize = diskCacheSizeInMB * 1024 * 1024L;
                //create cache directory 
                if (!Directory.Exists(_cacheDir))
                {
                    Directory.CreateDirectory(_cacheDir);
                    return;
                }
                _lastMetaWriteTime = _system.Now();
                // A missing or unreadable index is ignored; whatever was read before an error
                // stays in the dictionaries.
                try
                {
                    ReadMeta();
                }
                catch (Exception)
                {
                    //ignored
                }
                
              
                //clear temporary data
                foreach (var fullPath in Directory.EnumerateFiles(_cacheDir))
                {
                    // Deletes every file that is neither an index file nor a chunk file listed in
                    // the loaded index.
                    var fileName = Path.GetFileName(fullPath);
                    if (fileName == ToHashedName(DiskChunkDictName) || fileName == ToHashedName(DiskFileMapsName) || _diskFileChunks.ContainsKey(fileName))
                    {
                        continue;
                    }
                    File.Delete(fullPath);
                }
               
            }

            /// <summary>
            /// Deletes every file in the folder, index files included, and resets all in-memory
            /// state, including the pending batch.
            /// </summary>
            public void Clear()
            {
                if (!_enableDiskCache)
                    return;
                foreach (var pair in Directory.EnumerateFiles(_cacheDir))
                {
                    File.Delete(pair);
                }
                _diskFileMaps.Clear();
                _diskFileChunks.Clear();
                _diskFileChunkRef.Clear();
                _diskFileChunkRefQueue.Clear();
                _totalDiskCacheSize = 0;
                _toWriteSizeCache.Clear();
                _toWriteMap.Clear();
            }

            /// <summary>
            /// Skips entries not marked for disk, any call while disk is off, keys already indexed
            /// and keys already pending. Example with the 4MB threshold: a 3MB entry stays pending
            /// (3MB is not above 4MB), and a following 2MB entry brings the total to 5MB, so both
            /// go into one 5MB file.
            /// </summary>
            internal void QueueChunk(MemoryEntry cache)
            {
                var cacheName = ToHashedName(cache.Key);
                if (cache.DiskEnabled && _enableDiskCache && !_diskFileMaps.ContainsKey(cacheName))
                {
                    var map = new ChunkInfo()
                    {
                        Key = cache.Key,
                        Length = cache.Data.Length
                    };
                    //write to file
                    if (_toWriteMap.Any(w => w.Key == map.Key))
                        return;
                    _toWriteMap.Add(map);
                    _toWriteSizeCache.AddRange(cache.Data);
                    if (_toWriteSizeCache.Count > MaxDiskChunkSize)
                    {
                        // The pending lists are copied with ToArray before being cleared because
                        // the write is started without awaiting and keeps working on those arrays.
                        WriteSizeCachesToDisk(_toWriteSizeCache.ToArray(), _toWriteMap.ToArray());
                        _toWriteSizeCache.Clear();
                        _toWriteMap.Clear();
                    }
                }
            }



            /// <summary>
            /// diskFileName must be a known chunk file, as returned by GetDiskFileName, or the
            /// counter indexer throws KeyNotFoundException. The call counts as a use for trimming,
            /// reads the whole file on the thread pool and returns every entry in it, keyed by the
            /// original, unhashed key.
            /// </summary>
            public async Task<Dictionary<string, byte[]>> RetrieveAsync(string diskFileName, CancellationToken token)
            {
                _diskFileChunkRef[diskFileName]++;
                _diskFileChunkRefQueue.Enqueue(diskFileName);
                var fullPath = GetDiskFilePath(diskFileName);
                byte[] allData = null;
                var result = new Dictionary<string, byte[]>();
                await Task.Run(async () =>
                {
                    await using (FileStream sourceStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read, FileBufferSize, true))
                    {
                        allData = new byte[sourceStream.Length];
                        await sourceStream.ReadAsync(allData, 0, allData.Length, token);
                    }
                }, token);
                // Splits the file by the stored lengths: for entries A (3 bytes) then B (2 bytes),
                // A gets bytes 0 to 2 and B gets bytes 3 to 4.
                var allMaps = _diskFileChunks[diskFileName];
                int i = 0;
                foreach (var item in allMaps)
                {
                    var newData = new byte[item.Length];
                    Buffer.BlockCopy(allData, i, newData, 0, item.Length);
                    result.Add(item.Key, newData);
                    i += item.Length;
                }
                return result;
            }

            /// <summary>
            /// Base64 of the SHA-1 of the string's bytes, with '/' turned into '_' so the result
            /// can be a file name; the same string gives the same name.
            /// </summary>
            public string ToHashedName(string originName)
            {
                byte[] srcByte = Encoding.Default.GetBytes(originName);
                return Convert.ToBase64String(_sha1CryptoServiceProvider.ComputeHash(srcByte)).Replace('/', '_');
            }
            #endregion


            #region _____________ private ____________

            /// <summary>
            /// Deletes on the thread pool, then saves the index only if the interval since the last
            /// save has passed.
            /// </summary>
            private async Task RemoveFileFromCacheDir(string fileName)
            {
                var filePath = GetDiskFilePath(fileName);
                await Task.Run(() => File.Delete(filePath));
                if ((_system.Now() - _lastMetaWriteTime).TotalSeconds > CleanupIntervalSeconds)
                {
                    WriteMeta();
                }
            }

            /// <summary>
            /// A batch larger than the whole disk cap is dropped. The file is named from a hash of
            /// the current time of day to the microsecond. Index entries are added only after the
            /// write completes, so Contains reports these keys only from then on.
            /// </summary>
            private async Task WriteSizeCachesToDisk(byte[] cachesAllData, ChunkInfo[] diskFileMaps)
            {
                if (cachesAllData.Length > MaxDiskCacheSize)
                    return;
                var fileName = ToHashedName(_system.Now().ToString("HH:mm:ss.ffffff"));
                var filePath = GetDiskFilePath(fileName);
                await using (FileStream sourceStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, FileBufferSize, true))
                {
                    await sourceStream.WriteAsync(cachesAllData, 0, cachesAllData.Length);
                }
                //update disk and file size
                foreach (var diskFileMap in diskFileMaps)
                {
                    var hashName = ToHashedName(diskFileMap.Key);
                    // A key that is already indexed keeps its earlier file.
                    if (!_diskFileMaps.ContainsKey(hashName))
                    {
                        _diskFileMaps.TryAdd(hashName, fileName);
                    }
                }
                _diskFileChunks.TryAdd(fileName, diskFileMaps.ToList());
                // A new file starts with one use, matched by the single queue entry that follows.
                _diskFileChunkRef.TryAdd(fileName, 1);
                _diskFileChunkRefQueue.Enqueue(fileName);
                _totalDiskCacheSize += cachesAllData.Length;
                // Trimming runs whenever the cap is exceeded; otherwise the index is saved on the
                // timed interval.
                if (_totalDiskCacheSize > MaxDiskCacheSize)
                {
                    //trim disk file
                    TrimDisk();
                }
                else if ((_system.Now() - _lastMetaWriteTime).TotalSeconds > CleanupIntervalSeconds)
                {
                    WriteMeta();
                }
            }

            /// <summary>
            /// Replaces both index files. The chunk index holds the file count, then for each file
            /// its name, entry count and (key, length) pairs; the map file holds a count, then
            /// (hashed key, file name) pairs. BinaryWriter length-prefixes strings, which
            /// ReadMeta's ReadString expects.
            /// </summary>
            private void WriteMeta()
            {
                if (!_enableDiskCache)
                    return;
                var diskFileChunksPath = GetDiskFilePath(ToHashedName(DiskChunkDictName));
                var diskFileMapsPath = GetDiskFilePath(ToHashedName(DiskFileMapsName));
                if (File.Exists(diskFileMapsPath))
                    File.Delete(diskFileMapsPath);
                if (File.Exists(diskFileChunksPath))
                    File.Delete(diskFileChunksPath);

                //save sizeCache warper disk file
                using (BinaryWriter writer = new BinaryWriter(File.Open(diskFileChunksPath, FileMode.Create)))
                {
                    writer.Write(_diskFileChunks.Count);
                    foreach (var pair in _diskFileChunks)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value.Count);
                        foreach (var diskMap in pair.Value)
                        {
                            writer.Write(diskMap.Key);
                            writer.Write(diskMap.Length);
                        }
                    }
                }

                //save fileMaps warper disk file
                using (BinaryWriter writer = new BinaryWriter(File.Open(diskFileMapsPath, FileMode.Create)))
                {
                    writer.Write(_diskFileMaps.Count);
                    foreach (var pair in _diskFileMaps)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value);
                    }
                }
                _lastMetaWriteTime = _system.Now();
            }

            /// <summary>
            /// Reads the layout WriteMeta writes and loads nothing unless both files exist. Each
            /// loaded file gets one use and is queued in read order, and its lengths add to the
            /// total size. Dictionary.Add throws on a repeated name, and Initialize catches that.
            /// </summary>
            private void ReadMeta()
            {
                var diskFileChunksPath = GetDiskFilePath(ToHashedName(DiskChunkDictName));
                var diskFileMapsPath = GetDiskFilePath(ToHashedName(DiskFileMapsName));
                if (!File.Exists(diskFileChunksPath) || !File.Exists(diskFileMapsPath))
                    return;

                //first diskFileChunks disk file
                using (BinaryReader reader = new BinaryReader(File.Open(diskFileChunksPath, FileMode.Open)))
                {
                    var chunksCount = reader.ReadInt32();
                    for (int i = 0; i < chunksCount; i++)
                    {
                        var key = reader.ReadString();
                        List<ChunkInfo> fileMaps = new List<ChunkInfo>();
                        var mapCount = reader.ReadInt32();
                        for (int j = 0; j < mapCount; j++)
                        {
                            var item = new ChunkInfo()
                            {
                                Key = reader.ReadString(),
                                Length = reader.ReadInt32()
                            };
                            fileMaps.Add(item);
                         
                            _totalDiskCacheSize += item.Length;
                        }
                        _diskFileChunks.Add(key, fileMaps);
                        _diskFileChunkRef.TryAdd(key, 1);
                        _diskFileChunkRefQueue.Enqueue(key);
                    }
                }
                    

                //second read diskFileMaps disk file
                using (BinaryReader reader = new BinaryReader(File.Open(diskFileMapsPath, FileMode.Open)))
                {
                    var count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var key = reader.ReadString();
                        var val = reader.ReadString();
                        _diskFileMaps.Add(key, val);
                    }
                }
            }

            /// <summary>
            /// Example: file F is written (count 1), then read once (count 2, queued twice). The
            /// first dequeue of F drops its count to 1 and keeps it; the second drops it to 0 and
            /// removes it.
            /// </summary>
            private void TrimDisk()
            {
                while (_totalDiskCacheSize > MaxDiskCacheSize)
                {
                    var key = _diskFileChunkRefQueue.Dequeue();
                    //本身对应的key
                    _diskFileChunkRef[key]--;
                    _diskFileChunkRef.TryGetValue(key, out var value);
                    if (value <= 0)
                    {
                        _diskFileChunkRef.Remove(key);
                        // Removal subtracts each entry's length and drops its map entry; the file
                        // deletion is then started without awaiting.
                        foreach (var diskFileMap in _diskFileChunks[key])
                        {
                            _totalDiskCacheSize -= diskFileMap.Length;
                            _diskFileMaps.Remove(ToHashedName(diskFileMap.Key));
                        }
                        _diskFileChunks.Remove(key);
                        RemoveFileFromCacheDir(key);
                    }
                }
            }

            /// <summary>
            /// Saves the index only on its first call; the flag it sets makes every later call
            /// return at once.
            /// </summary>
            public void FlushIndex()
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                if (!_enableDiskCache)
                    return;
                WriteMeta();
            }

            /// <summary>
            /// True only when the key maps to a chunk file that still has a chunk list.
            /// </summary>
            public bool Contains(string fileName)
            {
                if (!_enableDiskCache)
                    return false;
               var key = ToHashedName(fileName); 
               return _diskFileMaps.ContainsKey(key) && _diskFileChunks.ContainsKey(_diskFileMaps[key]);
            }

            /// <summary>
            /// Throws KeyNotFoundException for an unmapped key, so call it only after Contains
            /// returns true.
            /// </summary>
            public string GetDiskFileName(string fileName)
            {
               var key = ToHashedName(fileName); 
               return _diskFileMaps[key];
            }

            private string GetDiskFilePath(string fileName)
            {
                return Path.Combine(_cacheDir, fileName);
            }
            /// <summary>
            /// Releases the hash provider that ToHashedName uses.
            /// </summary>
            public void Dispose()
            {
                _sha1CryptoServiceProvider?.Dispose();
            }
            #endregion
        }
        /// <summary>
        /// Memory level with the same use-count queue as the disk level: a key's ReferenceCount
        /// equals its occurrences in _cacheQueue.
        /// </summary>
        internal class MemoryCache
        {
            private long _totalMemoryCacheSize;
            private readonly Dictionary<string, MemoryEntry> _cacheDic = new Dictionary<string, MemoryEntry>();
            private readonly Queue<string> _cacheQueue = new Queue<string>();
            private readonly Action<MemoryEntry> _evicetedAction;

            internal MemoryCache(Action<MemoryEntry> action = null)
            {
                _evicetedAction = action;
            }

            /// <summary>
            /// An array whose length is not below the cap is never stored, and since only evicted
            /// entries reach disk, it is not cached on disk either. Reinserting a key counts as a
            /// use, replaces its data, adjusts the total by the size difference and keeps the
            /// entry's original DiskEnabled flag.
            /// </summary>
            internal void Insert(string name, byte[] data,bool enableDiskCache)
            {
                //if enable memory cache
                if (data.Length < MaxMemoryCacheSize)
                {
                    if (_cacheDic.TryGetValue(name, out var cache))
                    {
                        _cacheQueue.Enqueue(name);
                        cache.ReferenceCount++;
                        _totalMemoryCacheSize += data.Length - cache.Data.Length;
                        cache.Data = data;
                    }
                    else
                    {
                        cache = new MemoryEntry()
                        {
                            Key = name,
                            ReferenceCount = 1,
                            Data = data,
                            DiskEnabled = enableDiskCache
                        };
                        _cacheQueue.Enqueue(name);
                        _cacheDic.Add(name, cache);
                        _totalMemoryCacheSize += data.Length;
                    }
                }
                // Runs even when nothing was stored, so a lowered cap is applied here too.
                Evict();
            }

            internal bool Contains(string name)
            {
                return _cacheDic.ContainsKey(name);
            }

            /// <summary>
            /// Returns null on a miss; a hit counts as a use and delays eviction.
            /// </summary>
            internal byte[] Retrieve(string name)
            {
                byte[] data = null;
                if (_cacheDic.TryGetValue(name, out var cache))
                {
                    _cacheQueue.Enqueue(name);
                    cache.ReferenceCount++;
                    data = cache.Data;
                }
                return data;
            }

            /// <summary>
            /// Example with a 50MB cap: A (30MB) and B (15MB) are inserted and A is read once, so
            /// the queue is A, B, A and A's count is 2. Inserting C (10MB) makes 55MB. Dequeuing A
            /// drops its count to 1 and keeps it; dequeuing B drops its count to 0, hands B to the
            /// callback and removes it, leaving 40MB.
            /// </summary>
            public void Evict()
            {
                while (_totalMemoryCacheSize > MaxMemoryCacheSize)
                {
                    var cache = _cacheDic[_cacheQueue.Dequeue()];
                    cache.ReferenceCount--;
                    if (cache.ReferenceCount <= 0)
                    {
                        // The callback runs before removal, while the entry still holds its data
                        // for QueueChunk.
                        _evicetedAction?.Invoke(cache);
                        _cacheDic.Remove(cache.Key);
                        _totalMemoryCacheSize -= cache.Data.Length;
                    }
                }
            }
        }
        #endregion

        #region _____________ private ____________
        /// <summary>
        /// Single hub shared by every static method below.
        /// </summary>
        private static CacheHub Local;
        #endregion

        #region _____________ public ____________
        
        /// <summary>
        /// Only the first call has an effect; later calls leave the caps and index as they are.
        /// </summary>
        public static void InitDiskCache(int memoryCacheSizeInMB, bool enableDiskCache, int diskCacheSizeInMB)
        {
            Local.DiskStore.Initialize(memoryCacheSizeInMB,enableDiskCache,diskCacheSizeInMB);
        }
        public static void ClearDiskCache()
        {
            Local.DiskStore.Clear();
        }
        public static void MemoryInsert(string name, byte[] data,bool enableDiskCache)
        {
            Local.MemoryStore.Insert(name,data,enableDiskCache);
        }
        public static bool MemoryContains(string name)
        {
           return Local.MemoryStore.Contains(name);
        }
        public static byte[] MemoryRetrieve(string name)
        {
            return Local.MemoryStore.Retrieve(name);
        }

        private static void MemoryTrim()
        {
            Local.MemoryStore.Evict();
        }

        /// <summary>
        /// Saves the disk index only on its first call.
        /// </summary>
        public static void CheckAndWriteMeta()
        {
            Local.DiskStore.FlushIndex();
        }


        /// <summary>
        /// 查看是否包含在磁盘中
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool DiskContains(string fileName)
        {
            return Local.DiskStore.Contains(fileName);
        }


        /// <summary>
        /// Takes the chunk file name from GetDiskFileName, not the entry name; the result holds
        /// every entry stored in that file.
        /// </summary>
        public static async Task<Dictionary<string, byte[]>> DiskRetrieve(string diskFileName,CancellationToken ct)
        {
         return    await Local.DiskStore.RetrieveAsync(diskFileName, ct);
        }

        public static string GetDiskFileName(string fileName)
        {
            return Local.DiskStore.GetDiskFileName(fileName);
        }
        #endregion

   
    }
}
