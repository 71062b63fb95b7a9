/*
 * Checks that a local path, a bare streaming-assets name and a served URL all read the same byte
 * range from the same 2048 bytes. It also checks that the factory picks the file reader or the
 * streaming-assets reader by the form of the location.
 */
using System.IO;
using System.Threading;
using ModelLoading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Runtime.Data
{
    public class LocalSourceTests
    {
        [Fact]
        public void RT5_LocalFile_StreamingAssets_AndWholeFileDownload_GiveTheSameRange()
        {
            Player.Reset();
            byte[] data = DataHost.Bytes(2048, 5);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, data);
            // A bare file name rather than a path, copied into the streaming-assets folder, so the
            // factory resolves it there.
            string name = "rt5-" + Path.GetFileName(file);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, name), data);
            using DataHost host = new DataHost();
            host.Upload("m5/model.xrg", data);

            DataSource local = DataHost.Await(SourceFactory.CreateSourceAsync(file, CancellationToken.None));
            DataSource streaming = DataHost.Await(SourceFactory.CreateSourceAsync(name, CancellationToken.None));
            // The download source is built directly over the hosted copy rather than through the
            // factory.
            DataSource downloaded = new CachedDownloader(host.Url + "/files/m5/model.xrg", CancellationToken.None);

            Assert.IsType<FileRangeReader>(local);
            Assert.IsType<StreamingAssetReader>(streaming);
            foreach (DataSource source in new[] { local, streaming, downloaded })
            {
                Assert.Equal(data[1000..1300], DataHost.Await(source.ReadRange(1000, 300, CancellationToken.None)));
            }
            // Reading 100 bytes from offset 2000 of a 2048-byte file leaves only 48, so the read
            // throws and names the requested 100 in its message.
            IOException shortRead = Assert.Throws<IOException>(() => DataHost.Await(local.ReadRange(2000, 100, CancellationToken.None)));
            Assert.Contains("100", shortRead.Message);
        }
    }
}
