/*
 * Checks the web data source in three ways: how the factory probes a URL for its container file,
 * exact range reads with retries while a file is missing, and the transfer statistics report. The
 * report test sets private static counters of WebAssetCache through reflection and resets them
 * before reading, because static state persists across tests in the process.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ModelLoading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Runtime.Data
{
    public class WebSourceTests
    {
        /// <summary>
        /// Reads a private static field of WebAssetCache, setting it first when a value is given.
        /// Passing null therefore only reads.
        /// </summary>
        static object Static(string name, object value = null)
        {
            FieldInfo field = typeof(WebAssetCache).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            if (value != null)
            {
                field.SetValue(null, value);
            }
            return field.GetValue(null);
        }

        [Fact]
        public void RT2_CreateSource_ProbesBothContainerForms_AndFailsWhenNeitherAnswers()
        {
            Player.Reset();
            using DataHost host = new DataHost();
            host.Upload("m2/model.xrgc", DataHost.Bytes(64));
            Application.platform = RuntimePlatform.WebGLPlayer; // its retries go without the 1 s pause

            // The URL names a folder with a query. The source found is the .xrgc file inside it,
            // with the query moved after the file name.
            DataSource source = DataHost.Await(SourceFactory.CreateSourceAsync(host.Url + "/files/m2?v=1", CancellationToken.None));

            Assert.IsType<WebAssetCache>(source);
            Assert.Equal(host.Url + "/files/m2/model.xrgc?v=1", source.Path());
            Assert.True(source.IsLoaded);

            // A URL that already names a file is kept as given.
            DataSource live = DataHost.Await(SourceFactory.CreateSourceAsync(host.Url + "/files/live.m3u8?t=1", CancellationToken.None));
            Assert.Equal(host.Url + "/files/live.m3u8?t=1", live.Path());

            Task<DataSource> missing = SourceFactory.CreateSourceAsync(host.Url + "/files/none/", CancellationToken.None);
            // Neither form exists under this folder, so creation throws. Assert.Throws needs
            // exactly System.Exception here.
            Assert.Throws<Exception>(() => DataHost.Await(missing));
        }

        [Fact]
        public void RT3_ReadRange_GivesExactBytes_AndRetriesUntilTheFileAnswers()
        {
            Player.Reset();
            using DataHost host = new DataHost();
            byte[] data = DataHost.Bytes(4096, 3);
            host.Upload("m3/model.xrg", data);
            WebAssetCache cache = new WebAssetCache(host.Url + "/files/m3/model.xrg");

            byte[] range = DataHost.Await(cache.ReadRange(100, 50, CancellationToken.None));
            Assert.Equal(data.AsSpan(100, 50).ToArray(), range);

            WebAssetCache late = new WebAssetCache(host.Url + "/files/m3/late.xrg");
            // The file does not exist yet, so the read keeps retrying instead of failing.
            Task<byte[]> read = late.ReadRange(0, 10, CancellationToken.None);
            Thread.Sleep(1500);
            // Still pending after 1.5 s. Once the file is uploaded, the same task completes with
            // its bytes.
            Assert.False(read.IsCompleted);
            host.Upload("m3/late.xrg", data);
            Assert.Equal(data.AsSpan(0, 10).ToArray(), DataHost.Await(read));
        }

        [Fact]
        public void RT4_StatisticsUpload_PostsTheReportAfter100MB_AndClearsTheCounters()
        {
            Player.Reset();
            using DataHost host = new DataHost();
            host.Upload("m4/model.xrg", DataHost.Bytes(1024, 4));
            string url = host.Url + "/files/m4/model.xrg";
            WebAssetCache cache = new WebAssetCache(url);
            ((System.Collections.IList)Static("analyticsList")).Clear();
            Static("backendUpdateLoopStarted", false);
            Static("backendUpdateRequestIsOngoing", false);
            // The counter starts 10 bytes short of the limit, so the 100-byte read below crosses
            // it and starts the upload loop.
            Static("totalTransferredBytes", WebAssetCache.maxCacheBytes - 10);

            DataHost.Await(cache.ReadRange(0, 100, CancellationToken.None));

            Assert.True((bool)Static("backendUpdateLoopStarted"));
            // The loop clears the counter asynchronously. Polling on a pool thread inside Await
            // keeps frames running meanwhile.
            DataHost.Await(Task.Run(() =>
            {
                while ((long)Static("totalTransferredBytes") != 0)
                {
                    Thread.Sleep(10);
                }
            }));
            // The report posted for this URL counts the 100 bytes read.
            Assert.Contains("\"bytes\":100", host.Get("/api/cache-report?url=" + Uri.EscapeDataString(url)));

            DataHost.Await(cache.ReadRange(0, 3, CancellationToken.None));
            // With the server stopped, Close reports false, and the 3 bytes read after the reset
            // stay counted.
            host.Dispose();
            Assert.False(DataHost.Await(((DataSource)cache).Close()));
            Assert.Equal(3L, (long)Static("totalTransferredBytes"));
        }
    }
}
