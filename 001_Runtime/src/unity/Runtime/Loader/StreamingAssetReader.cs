/*
 * Reads byte ranges from a file bundled in streaming assets, opening a new stream on each call,
 * seeking to the offset and filling a buffer of exactly the requested length.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ModelLoading
{
    internal class StreamingAssetReader : DataSource {
        /// <summary>
        /// Static, so BetterStreamingAssets.Initialize runs when the first instance is created and
        /// is skipped for later ones.
        /// </summary>
        private static bool initialized;
        private readonly string path;
        public StreamingAssetReader(string streamingAssetPath){
            if(!initialized){
                BetterStreamingAssets.Initialize();
                initialized = true;
            }
            this.path = streamingAssetPath;
            SetPath(streamingAssetPath);
        }
        public override async Task<byte[]> ReadRange(long offset, long length, CancellationToken cancellationToken){
            byte[] buffer = new byte[length];
            await using (Stream stream = BetterStreamingAssets.OpenRead(path)) {
                stream.Seek(offset, SeekOrigin.Begin);
                await ModelLoader.ReadExactAsync(stream, buffer, 0, buffer.Length, cancellationToken);
                return buffer;
            }
        }
    }
}
