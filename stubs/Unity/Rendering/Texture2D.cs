// Stand-in of UnityEngine.Texture2D (pixel data): format and pixel bytes held as data (rows bottom-up); nothing is uploaded.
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

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// This stub ignores mipChain and linear, unlike Unity, where they set the texture's mip
        /// levels and colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        internal byte[] Pixels => m_Pixels ??= new byte[m_Width * m_Height * BytesPerPixel(format)];

        public bool isReadable { get; private set; } = true;

        public void SetPixelData(byte[] data, int mipLevel, int sourceDataStartIndex = 0)
        {
            // This stub ignores mipLevel and copies only as many bytes as fit. Unity writes that
            // mip level and throws when the data is too short for it.
            System.Array.Copy(data, sourceDataStartIndex, Pixels, 0, System.Math.Min(Pixels.Length, data.Length - sourceDataStartIndex));
        }

        /// <summary>GPU compression: the stand-in keeps the pixels as they are.</summary>
        public void Compress(bool highQuality)
        {
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            isReadable = !makeNoLongerReadable;
        }

        /// <summary>Copies a rectangle of RenderTexture.active into the texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            byte[] from = src.Pixels;
            byte[] to = Pixels;
            int bpp = BytesPerPixel(format);
            int x0 = (int)source.x, y0 = (int)source.y;
            for (int y = 0; y < (int)source.height && y0 + y < src.height && destY + y < m_Height; y++)
            {
                for (int x = 0; x < (int)source.width && x0 + x < src.width && destX + x < m_Width; x++)
                {
                    int i = ((y0 + y) * src.width + x0 + x) * 4;
                    WritePixel(to, ((destY + y) * m_Width + destX + x) * bpp, from[i], from[i + 1], from[i + 2], from[i + 3]);
                }
            }
        }

        /// <summary>The pixels as RGBA32 bytes (rows bottom-up).</summary>
        internal byte[] GetRgba32()
        {
            byte[] px = Pixels;
            int bpp = BytesPerPixel(format);
            byte[] rgba = new byte[m_Width * m_Height * 4];
            for (int p = 0; p < m_Width * m_Height; p++)
            {
                int i = p * bpp;
                switch (format)
                {
                    case TextureFormat.RGB24:
                        rgba[p * 4] = px[i]; rgba[p * 4 + 1] = px[i + 1]; rgba[p * 4 + 2] = px[i + 2]; rgba[p * 4 + 3] = 255;
                        break;
                    case TextureFormat.ARGB32:
                        rgba[p * 4] = px[i + 1]; rgba[p * 4 + 1] = px[i + 2]; rgba[p * 4 + 2] = px[i + 3]; rgba[p * 4 + 3] = px[i];
                        break;
                    case TextureFormat.RGBA32:
                        System.Array.Copy(px, i, rgba, p * 4, 4);
                        break;
                    default:
                        throw new System.NotSupportedException("Texture2D stand-in: no RGBA view of " + format);
                }
            }
            return rgba;
        }

        /// <summary>Replaces size and pixels by an RGBA32 image (rows bottom-up), as LoadImage does.</summary>
        internal void SetRgba32(int width, int height, byte[] rgba)
        {
            m_Width = width;
            m_Height = height;
            format = TextureFormat.RGBA32;
            m_Pixels = rgba;
        }

        private void WritePixel(byte[] to, int i, byte r, byte g, byte b, byte a)
        {
            switch (format)
            {
                case TextureFormat.RGB24:
                    to[i] = r; to[i + 1] = g; to[i + 2] = b;
                    break;
                case TextureFormat.ARGB32:
                    to[i] = a; to[i + 1] = r; to[i + 2] = g; to[i + 3] = b;
                    break;
                case TextureFormat.RGBA32:
                    to[i] = r; to[i + 1] = g; to[i + 2] = b; to[i + 3] = a;
                    break;
                default:
                    throw new System.NotSupportedException("Texture2D stand-in: ReadPixels into " + format);
            }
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

namespace UnityEngine
{
    public partial class Texture
    {
        /// <summary>
        /// This stub gives a fixed value whatever the texture's format, unlike Unity, which reports
        /// the format the texture really has.
        /// </summary>
        public UnityEngine.Experimental.Rendering.GraphicsFormat graphicsFormat => UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm;

        /// <summary>
        /// This is always 1 here, even for a texture made with a mip chain; in Unity such a texture
        /// reports its full count of levels.
        /// </summary>
        public int mipmapCount => 1;

        public int anisoLevel { get; set; } = 1;

        public float mipMapBias { get; set; }

        /// <summary>The bytes of the distinct textures that the scene's renderers' materials use (four bytes a pixel).</summary>
        public static ulong currentTextureMemory => (ulong)Object.FindObjectsOfType<Renderer>(true).SelectMany(r => r.sharedMaterials).Where(m => m != null)
            .SelectMany(m => m.Textures).Distinct().Sum(t => 4L * t.width * t.height);
    }

    public static partial class Graphics
    {
        /// <summary>Copies a texture's pixels into another of the same size and format.</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            ((Texture2D)dst).SetPixelData(((Texture2D)src).Pixels, 0);
        }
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
