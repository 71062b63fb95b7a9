// Stand-in of UnityEngine.ImageConversion: PNG encoding and PNG/JPEG decoding handed on to SkiaSharp (rows bottom-up as Unity keeps them).
using System;
using System.Runtime.InteropServices;
using SkiaSharp;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public static partial class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return EncodePng(tex.GetRgba32(), tex.width, tex.height);
        }

        /// <summary>Decodes a PNG or JPEG into the texture (resized to the image, RGBA32); false when the data is no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            using (SKCodec codec = SKCodec.Create(new SKMemoryStream(data)))
            {
                if (codec == null)
                {
                    return false;
                }
                SKImageInfo info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                using (SKBitmap bitmap = SKBitmap.Decode(codec, info))
                {
                    tex.SetRgba32(info.Width, info.Height, FlipRows(bitmap.Bytes, info.Width, info.Height));
                }
            }
            tex.Apply(false, markNonReadable);
            return true;
        }

        /// <summary>PNG of raw pixels in an 8-bit RGBA graphics format.</summary>
        public static NativeArray<byte> EncodeNativeArrayToPNG<T>(NativeArray<T> input, GraphicsFormat format, uint width, uint height, uint rowBytes = 0) where T : struct
        {
            // format and rowBytes are ignored here, and the data is read as tightly packed
            // four-byte RGBA rows; Unity converts from the given format and steps rows by rowBytes
            // when it is set.
            byte[] rgba = MemoryMarshal.AsBytes(input.AsSpan()).Slice(0, (int)(width * height * 4)).ToArray();
            return new NativeArray<byte>(EncodePng(rgba, (int)width, (int)height), Allocator.Persistent);
        }

        private static byte[] EncodePng(byte[] rgba, int width, int height)
        {
            using (SKBitmap bitmap = ToBitmap(FlipRows(rgba, width, height), width, height))
            using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return png.ToArray();
            }
        }

        /// <summary>RGBA32 pixels scaled to another size (bilinear).</summary>
        internal static byte[] Scale(byte[] rgba, int width, int height, int newWidth, int newHeight)
        {
            if (width == newWidth && height == newHeight)
            {
                return (byte[])rgba.Clone();
            }
            using (SKBitmap bitmap = ToBitmap(rgba, width, height))
            using (SKBitmap scaled = bitmap.Resize(new SKImageInfo(newWidth, newHeight, SKColorType.Rgba8888, SKAlphaType.Unpremul), new SKSamplingOptions(SKFilterMode.Linear)))
            {
                return scaled.Bytes;
            }
        }

        private static SKBitmap ToBitmap(byte[] rgba, int width, int height)
        {
            SKBitmap bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
            Marshal.Copy(rgba, 0, bitmap.GetPixels(), rgba.Length);
            return bitmap;
        }

        /// <summary>Image files hold rows top-down, Unity's textures bottom-up.</summary>
        private static byte[] FlipRows(byte[] rgba, int width, int height)
        {
            byte[] flipped = new byte[rgba.Length];
            int row = width * 4;
            for (int y = 0; y < height; y++)
            {
                Buffer.BlockCopy(rgba, y * row, flipped, (height - 1 - y) * row, row);
            }
            return flipped;
        }
    }
}
