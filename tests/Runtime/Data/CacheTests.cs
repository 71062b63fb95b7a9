/*
 * Checks the range-caching downloader and the two-level download cache. RT6 runs CachingDownloader
 * over a local file whose reader counts its reads and can fail them, to show how nearby requests
 * are merged and how repeats are served by key. RT7 fills DownloadingCache past its memory and
 * disk limits, then reads a spilled chunk back and clears the disk. Both tests reset the player
 * first, and RT7 restores the static cache limits in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ModelLoading;
using UnityEngine;
using UnityEngine.StandIn;
using Valsafen;
using Xunit;

namespace Tests.Runtime.Data
{
    public class CacheTests
    {
        /// <summary>A local file source that counts its range reads and can fail them.</summary>
        private class CountingReader : FileRangeReader
        {
            /// <summary>
            /// Counts every ReadRange call, whether it serves one request or several merged ones.
            /// </summary>
            public int Reads;
            public bool Fail;

            public CountingReader(string path) : base(path)
            {
            }

            public override Task<byte[]> ReadRange(long offset, long length, CancellationToken token)
            {
                Reads++;
                // When Fail is set, the read completes with null rather than throwing; the test
                // expects this to become a null result for the waiting request.
                return Fail ? Task.FromResult<byte[]>(null) : base.ReadRange(offset, length, token);
            }
        }

        [Fact]
        public void RT6_RequestBytes_MergesRangesWithin256KiB_AndServesRepeatsFromMemory()
        {
            Player.Reset();
            byte[] data = DataHost.Bytes(1024 * 1024, 6);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, data);
            CountingReader reader = new CountingReader(file);
            CachingDownloader downloader = new CachingDownloader(reader);
            string key = Guid.NewGuid().ToString();

            Task<byte[]> a = downloader.RequestBytes(new FileRequest(0, 100), key + "a");
            Task<byte[]> b = downloader.RequestBytes(new FileRequest(100 + 256 * 1024, 100), key + "b");
            // Gaps: a ends at 100 and b starts at 100 + 256 KiB, exactly 256 KiB later, so a and b
            // share one read. b ends at 200 + 256 KiB and c starts 256 KiB + 1 later, just over
            // the limit, so c needs its own read. Hence the two reads asserted below.
            Task<byte[]> c = downloader.RequestBytes(new FileRequest(200 + 512 * 1024 + 1, 100), key + "c");
            // The flush issues the queued reads, and DataHost.Await runs frames until it ends.
            DataHost.Await(downloader.FlushAsync(CancellationToken.None));

            Assert.Equal(2, reader.Reads);
            Assert.Equal(data[0..100], a.Result);
            Assert.Equal(data[(100 + 256 * 1024)..(200 + 256 * 1024)], b.Result);
            Assert.Equal(data[(200 + 512 * 1024 + 1)..(300 + 512 * 1024 + 1)], c.Result);
            // A second request under key b gets the very same array, whatever range it names,
            // because repeats are answered from memory by key.
            Assert.Same(b.Result, downloader.RequestBytes(new FileRequest(5, 5), key + "b").Result);

            reader.Fail = true;
            // A fresh key forces a new read, which now fails.
            Task<byte[]> failed = downloader.RequestBytes(new FileRequest(0, 10), key + "d");
            DataHost.Await(downloader.FlushAsync(CancellationToken.None));
            Assert.Null(failed.Result);
        }

        static void Insert(string key, int from, int to)
        {
            for (int i = from; i < to; i++)
            {
                // Each chunk is 512 KiB filled with its own index, so any byte of a chunk read
                // back shows which chunk it is.
                DownloadingCache.MemoryInsert(key + i, Enumerable.Repeat((byte)i, 512 * 1024).ToArray(), true);
            }
        }

        /// <summary>Runs the work in a frame, as a script would, so the cache's awaits resume on the main thread; then frames until the condition holds.</summary>
        static void InFrames(Action work, Func<bool> condition)
        {
            bool done = false;
            // The work runs on the main thread inside a frame. The condition is then polled for up
            // to 5 seconds of frames.
            Player.RunOnMainThread(() =>
            {
                work();
                done = true;
            });
            Assert.True(Player.RunUntil(() => done && condition(), 5));
        }

        [Fact]
        public void RT7_DiskCache_WritesChunkFilesInItsFolder_TrimsAboveTheLimit_AndClears()
        {
            Player.Reset();
            CacheSettings settings = ScriptableObject.CreateInstance<CacheSettings>();
            settings.ClearDiskCache();
            string folder = Path.Combine(Application.persistentDataPath, "_DownloadingCache_");
            string key = Guid.NewGuid().ToString();
            // With 1 MiB of memory only two 512 KiB chunks fit, so most inserts spill to disk; the
            // 6 MiB disk limit holds twelve chunks.
            DownloadingCache.MaxMemoryCacheSize = 1024 * 1024;
            DownloadingCache.MaxDiskCacheSize = 6 * 1024 * 1024;
            try
            {
                // Eleven chunks, 5.5 MiB, stay under the disk limit.
                InFrames(() => Insert(key, 0, 11), () => DownloadingCache.DiskContains(key + 0));
                string first = Path.Combine(folder, DownloadingCache.GetDiskFileName(key + 0));
                // The disk file for chunk 0 is larger than one chunk, so several chunks share a
                // file.
                Assert.True(new FileInfo(first).Length > 4 * 1024 * 1024);

                // Nine more chunks bring the total to 10 MiB, past 6 MiB. Trimming removes chunk 0
                // and its file, while chunk 9 stays.
                InFrames(() => Insert(key, 11, 20), () => !DownloadingCache.DiskContains(key + 0) && !File.Exists(first));
                Assert.False(File.Exists(first));
                Assert.True(DownloadingCache.DiskContains(key + 9));
                // This test hosts nothing at the web source's URL, so bytes equal to 9 can only
                // come from the disk cache.
                CachingDownloader downloader = new CachingDownloader(new WebAssetCache("http://127.0.0.1:9/unused"));
                Task<byte[]> fromDisk = null;
                InFrames(() =>
                {
                    fromDisk = downloader.RequestBytes(new FileRequest(0, 512 * 1024), key + 9);
                    downloader.FlushAsync(CancellationToken.None);
                }, () => fromDisk.IsCompleted);
                Assert.All(fromDisk.Result, b => Assert.Equal(9, b));

                settings.ClearDiskCache();
                Assert.Empty(Directory.GetFiles(folder));
                Assert.False(DownloadingCache.DiskContains(key + 9));
            }
            finally
            {
                // Static limits outlive the test, so they are set back even if an assertion fails.
                DownloadingCache.MaxMemoryCacheSize = 50 * 1024 * 1024L;
                DownloadingCache.MaxDiskCacheSize = 512 * 1024 * 1024L;
            }
        }
    }
}
