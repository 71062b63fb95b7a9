// Stand-in of UnityEngine.Texture2D (pixel data): format and pixel bytes held as data; nothing is uploaded.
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

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            isReadable = !makeNoLongerReadable;
        }

        /// <summary>ImageConversion.LoadImage: takes a PNG's or JPEG's size from its header (the pixels are not decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = BigEndian(data, 16, 4);
                m_Height = BigEndian(data, 20, 4);
                m_Pixels = null;
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                {
                    m_Height = BigEndian(data, i + 5, 2);
                    m_Width = BigEndian(data, i + 7, 2);
                    m_Pixels = null;
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }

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
}
