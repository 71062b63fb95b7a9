// Stand-in of UnityEngine.RenderTexture, Graphics.Blit and AsyncGPUReadback: RGBA32 pixels held in memory; nothing is drawn.
using System;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public partial class RenderTexture : Texture
    {
        private byte[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>The texture that ReadPixels reads.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>RGBA32 bytes, rows bottom-up.</summary>
        internal byte[] Pixels => m_Pixels ??= new byte[m_Width * m_Height * 4];

        internal void Clear() => Array.Clear(Pixels, 0, Pixels.Length);

        /// <summary>Frees the pixels; they come back blank when next used.</summary>
        public void Release() => m_Pixels = null;
    }

    public static partial class Graphics
    {
        /// <summary>Copies the source's pixels into dest, scaled to dest's size (bilinear, by Skia).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            byte[] rgba = source is RenderTexture rt ? rt.Pixels : ((Texture2D)source).GetRgba32();
            byte[] scaled = ImageConversion.Scale(rgba, source.width, source.height, dest.width, dest.height);
            Buffer.BlockCopy(scaled, 0, dest.Pixels, 0, dest.Pixels.Length);
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_SRGB = 8,
        R8G8B8A8_UNorm = 4
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>A readback: the texture's pixels are copied when requested; done from the next frame on.</summary>
    public struct AsyncGPUReadbackRequest
    {
        internal int m_Frame;

        public bool done => Time.frameCount > m_Frame;

    }

    public static partial class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref NativeArray<T> output, Texture src) where T : struct
        {
            Span<byte> to = System.Runtime.InteropServices.MemoryMarshal.AsBytes(output.AsSpan());
            byte[] from = ((RenderTexture)src).Pixels;
            from.AsSpan(0, Math.Min(from.Length, to.Length)).CopyTo(to);
            return new AsyncGPUReadbackRequest { m_Frame = Time.frameCount };
        }
    }
}
