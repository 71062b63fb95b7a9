/*
 * Inflates raw deflate bytes held in memory and reads them as one UTF-8 string. Both streams are
 * disposed when the read ends, even if it throws.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ModelLoading
{
    /// <summary>Inflates a deflate-compressed section.</summary>
    internal static class Decompressor
    {
        public static string DecompressToString(byte[] data)
        {
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(inflater, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
