// Stand-in of the NanoJpeg decoder: hands the decoding on to BitMiracle.LibJpeg.NET (NuGet).
using System.IO;
using BitMiracle.LibJpeg;

namespace NanoJpeg
{
    /// <summary>A decoded JPEG: rows top to bottom (bottom to top when flipped), ChannelCount bytes a pixel.</summary>
    public class Image
    {
        public int Width { get; }
        public int Height { get; }
        public int ChannelCount { get; }
        public byte[] Data { get; }

        public Image(byte[] data, bool flipVertically)
        {
            using (JpegImage jpeg = new JpegImage(new MemoryStream(data)))
            {
                Width = jpeg.Width;
                Height = jpeg.Height;
                ChannelCount = jpeg.ComponentsPerSample;
                Data = new byte[Width * Height * ChannelCount];
                int rowLength = Width * ChannelCount;
                for (int y = 0; y < Height; y++)
                {
                    byte[] row = jpeg.GetRow(y).ToBytes();
                    int target = flipVertically ? Height - 1 - y : y;
                    System.Array.Copy(row, 0, Data, target * rowLength, rowLength);
                }
            }
        }
    }
}
