/*
 * Reads byte ranges from a local file. Each call opens a new shared-read stream, seeks to the
 * offset and fills a buffer of the requested length.
 */
namespace ModelLoading
{
    internal class FileRangeReader : DataSource
    {
        private readonly string _filePath;

        public FileRangeReader(string filePath)
        {
            _filePath = filePath;
            SetPath(filePath);
        }

        public override async System.Threading.Tasks.Task<byte[]> ReadRange(long offset, long length, System.Threading.CancellationToken cancellationToken)
        {
            byte[] range = new byte[length];
            await using var fileStream = System.IO.File.Open(_filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            fileStream.Seek(offset, System.IO.SeekOrigin.Begin);
            var read = await fileStream.ReadAsync(range, cancellationToken);
            // If the single ReadAsync returns fewer bytes than requested, such as when reading
            // past the end of the file, this raises IOException instead of returning a partial
            // buffer.
            if (read != length)
                throw new System.IO.IOException(string.Format(Localization.StringResources.DecodedString196(), length, read));

            return range;
        }
    }
}
