// Stand-in of UnityEngine.Texture2D: size, format and pixel bytes held as data; nothing is uploaded.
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

    public partial class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        private byte[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new byte[width * height * BytesPerPixel(textureFormat)];
        }

        public TextureFormat format { get; private set; }

        public bool isReadable { get; private set; } = true;

        public void SetPixelData(byte[] data, int mipLevel, int sourceDataStartIndex = 0)
        {
            System.Array.Copy(data, sourceDataStartIndex, m_Pixels, 0, System.Math.Min(m_Pixels.Length, data.Length - sourceDataStartIndex));
        }

        public byte[] GetRawTextureData() => (byte[]) m_Pixels.Clone();

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            isReadable = !makeNoLongerReadable;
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
