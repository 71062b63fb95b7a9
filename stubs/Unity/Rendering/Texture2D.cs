// Stand-in of UnityEngine.Texture2D (pixel data): format and pixel bytes held as data; nothing is uploaded.
using System.Collections.Generic;
using System.Linq;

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

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_UNorm = 8
    }
}

namespace UnityEngine
{
    public partial class Texture
    {
        public UnityEngine.Experimental.Rendering.GraphicsFormat graphicsFormat => UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm;

        public int mipmapCount => 1;

        /// <summary>The bytes of the distinct textures that the scene's renderers' materials use (four bytes a pixel).</summary>
        public static ulong currentTextureMemory => (ulong)Object.FindObjectsOfType<Renderer>(true).SelectMany(r => r.sharedMaterials).Where(m => m != null)
            .SelectMany(m => m.Textures).Distinct().Sum(t => 4L * t.width * t.height);
    }

    public partial class Material
    {
        internal IEnumerable<Texture> Textures => m_Properties.Values.OfType<Texture>();
    }

    /// <summary>The device's graphics memory, in MB (a headset's by default).</summary>
    public static partial class SystemInfo
    {
        public static int graphicsMemorySize => 4096;
    }
}
