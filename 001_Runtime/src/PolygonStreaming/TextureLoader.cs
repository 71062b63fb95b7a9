/*
 * Turns decoded image bytes into Unity textures. JPEG data is decoded through ModelLoader.RunAsync
 * into a MeshChunk, which carries width in VertexCount, height in IndexCount, channels per pixel
 * in Stride and raw bytes in Payload. CreateTexture then builds a Texture2D from such a chunk.
 * LoadWithAlphaAsync merges a colour JPEG and an optional alpha JPEG into one four-channel chunk.
 * KTX data skips the chunk step and goes straight to KtxUnity.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using KtxUnity;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

namespace ModelLoading
{
    internal static class TextureLoader
    {
        public static Texture2D CreateTexture(MeshChunk chunk, bool linear)
        {
            if (chunk == null)
            {
                return null;
            }
            TextureFormat format = TextureFormat.RGBA32;
            // Stride selects an uncompressed format with one byte per channel, so stride 3 gives
            // RGB24. Any stride outside 1 to 4 returns null before a texture is allocated.
            switch (chunk.Stride)
            {
                case 1:
                    format = TextureFormat.R8;
                    break;
                case 2:
                    format = TextureFormat.RG16;
                    break;
                case 3:
                    format = TextureFormat.RGB24;
                    break;
                case 4:
                    format = TextureFormat.RGBA32;
                    break;
                default:
                    return null;
            }
            // Mipmaps are off, so the payload needs to hold only the base level: width times
            // height times stride bytes.
            Texture2D texture = new Texture2D(chunk.VertexCount, chunk.IndexCount, format, false, linear);
            texture.SetPixelData(chunk.Payload, 0, 0);
            // The second argument frees the CPU-side copy once the upload is done, so the pixels
            // can't be read back from the returned texture.
            texture.Apply(false, true);
            return texture;
        }

        public static async Task<Texture2D> LoadKtxTextureAsync(byte[] data, bool linear, int reserved = 0)
        {
            KtxTexture ktx = new KtxTexture();
            Texture2D texture = null;
            // The using block disposes the native copy of the bytes only after the awaited load
            // has finished with it.
            using (ManagedNativeArray nativeData = new ManagedNativeArray(data))
            {
                try
                {
                    TextureResult result = await ktx.LoadFromBytes(nativeData.nativeArray, linear, 0u, 0u, 0u, true);
                    texture = result.texture;
                }
                finally
                {
                    // Disposing in finally releases the KTX loader even if loading throws. The
                    // texture already taken from the result is still returned.
                    ktx.Dispose();
                }
            }
            return texture;
        }

        public static async Task<MeshChunk> LoadImageAsync(byte[] data, int channels = 3)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return await DecodeJpegAsync(data, channels);
        }

        public static async Task<MeshChunk> DecodeJpegAsync(byte[] data, int channels)
        {
            return await ModelLoader.RunAsync(delegate
            {
                NanoJpeg.Image image = new NanoJpeg.Image(data, false);
                MeshChunk chunk = new MeshChunk();
                chunk.VertexCount = image.Width;
                chunk.IndexCount = image.Height;
                chunk.Stride = channels;
                // A matching channel count reuses the decoder's buffer without copying it.
                if (image.ChannelCount == channels)
                {
                    byte[] pixels = image.Data;
                    chunk.Payload = pixels;
                }
                else if (image.ChannelCount == 3 && channels == 1)
                {
                    chunk.Payload = new byte[chunk.VertexCount * chunk.IndexCount];
                    // Keeps only the first byte of each three-byte pixel. For a 2×2 image the
                    // count is 4, so bytes 0, 3, 6 and 9 are read.
                    for (int count = chunk.VertexCount * chunk.IndexCount, i = 0; i < count; i++)
                    {
                        chunk.Payload[i] = image.Data[3 * i];
                    }
                }
                else
                {
                    Debug.Log(Localization.StringResources.DecodedString189());
                    // Every other combination yields null, for example a one-channel image
                    // requested with three channels.
                    return null;
                }
                return chunk;
            }, default(CancellationToken));
        }

        public static async Task<MeshChunk> LoadWithAlphaAsync(byte[] colorData, byte[] alphaData)
        {
            if (colorData == null || colorData.Length == 0)
            {
                return null;
            }
            // Both decodes are started before either is awaited, so they can overlap.
            Task<NanoJpeg.Image> colorTask = ModelLoader.RunAsync(() => new NanoJpeg.Image(colorData, true), default(CancellationToken));
            Task<NanoJpeg.Image> alphaTask = null;
            if (alphaData != null && alphaData.Length != 0)
            {
                alphaTask = ModelLoader.RunAsync(() => new NanoJpeg.Image(alphaData, true), default(CancellationToken));
            }
            NanoJpeg.Image colorImage = await colorTask;
            NanoJpeg.Image alphaImage = null;
            if (alphaTask != null)
            {
                alphaImage = await alphaTask;
            }
            MeshChunk result = new MeshChunk();
            result.VertexCount = colorImage.Width;
            result.IndexCount = colorImage.Height;
            if (alphaImage != null && alphaImage.Width == colorImage.Width && alphaImage.Height == colorImage.Height)
            {
                await ModelLoader.RunAsync(delegate
                {
                    int pixelCount = colorImage.Width * colorImage.Height;
                    byte[] pixels = new byte[4 * pixelCount];
                    for (int i = 0; i < pixelCount; i++)
                    {
                        int colorIndex = i * colorImage.ChannelCount;
                        int alphaIndex = i * alphaImage.ChannelCount;
                        int targetIndex = 4 * i;
                        pixels[targetIndex] = colorImage.Data[colorIndex];
                        // A single-channel colour image repeats its one byte into green and blue.
                        // A two-channel image repeats its first byte into blue.
                        pixels[targetIndex + 1] = colorImage.Data[colorIndex + (colorImage.ChannelCount > 1 ? 1 : 0)];
                        pixels[targetIndex + 2] = colorImage.Data[colorIndex + (colorImage.ChannelCount > 2 ? 2 : 0)];
                        // Alpha always comes from the first channel of each alpha-image pixel.
                        pixels[targetIndex + 3] = alphaImage.Data[alphaIndex];
                    }
                    result.Payload = pixels;
                    result.Stride = 4;
                    // The value returned here is never used; the work is done by setting the
                    // payload on result.
                    return 1;
                }, default(CancellationToken));
            }
            else
            {
                // Without an alpha image, or when its size differs from the colour image, the
                // colour data is passed through as is. Its channel count then decides the format
                // in CreateTexture.
                result.Payload = colorImage.Data;
                result.Stride = colorImage.ChannelCount;
            }
            return result;
        }
    }
}
