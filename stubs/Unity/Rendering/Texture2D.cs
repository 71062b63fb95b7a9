// Stand-in of UnityEngine.Texture2D and RenderTexture (pixel data): format and pixel bytes held as data; nothing is uploaded.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        R8 = 63,
        RG16 = 62
    }

    public partial class Texture2D : Texture
    {
        private byte[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        private byte[] Pixels => m_Pixels ??= new byte[m_Width * m_Height * BytesPerPixel(format)];

        public bool isReadable { get; private set; } = true;

        public void SetPixelData(byte[] data, int mipLevel, int sourceDataStartIndex = 0)
        {
            System.Array.Copy(data, sourceDataStartIndex, Pixels, 0, System.Math.Min(Pixels.Length, data.Length - sourceDataStartIndex));
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            isReadable = !makeNoLongerReadable;
        }

        /// <summary>Copies the active render texture's pixels of the rect into this RGBA32 texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height && y + destY < m_Height; y++)
            {
                for (int x = 0; x < (int)source.width && x + destX < m_Width; x++)
                {
                    System.Array.Copy(from.m_Pixels, (((int)source.y + y) * from.width + (int)source.x + x) * 4, Pixels, ((y + destY) * m_Width + x + destX) * 4, 4);
                }
            }
        }

        internal byte[] RGBA32Pixels => format == TextureFormat.RGBA32 ? Pixels : null;

        private static int BytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.R8:
                    return 1;
                case TextureFormat.RG16:
                    return 2;
                case TextureFormat.RGB24:
                    return 3;
                default:
                    return 4;
            }
        }
    }

    /// <summary>An RGBA32 pixel buffer that Graphics.Blit fills and Texture2D.ReadPixels reads.</summary>
    public partial class RenderTexture : Texture
    {
        internal readonly byte[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new byte[width * height * 4];
        }

        public static RenderTexture active { get; set; }
    }
}
