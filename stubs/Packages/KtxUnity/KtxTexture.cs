// Stand-in of KtxUnity's KtxTexture: reads KTX2 files holding uncompressed 8-bit R, RGB or RGBA levels into a Texture2D.
using System;
using System.Buffers.Binary;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace KtxUnity
{
    public class KtxTexture : IDisposable
    {
        private static readonly byte[] Identifier = { 0xAB, 0x4B, 0x54, 0x58, 0x20, 0x32, 0x30, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A };
        private const int HeaderSize = 80;

        public Task<TextureResult> LoadFromBytes(NativeArray<byte> data, bool linear = false, uint layer = 0, uint faceSlice = 0, uint mipLevel = 0, bool mipChain = true)
        {
            return Task.FromResult(Load(data.ToArray(), linear, mipLevel));
        }

        private static TextureResult Load(byte[] bytes, bool linear, uint mipLevel)
        {
            if (bytes.Length < HeaderSize || !bytes.AsSpan(0, Identifier.Length).SequenceEqual(Identifier))
            {
                return new TextureResult(ErrorCode.UnsupportedFormat);
            }
            ReadOnlySpan<byte> span = bytes;
            uint vkFormat = BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(12));
            int width = (int) BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(20));
            int height = (int) BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(24));
            uint levelCount = Math.Max(1u, BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(40)));
            uint supercompression = BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(44));
            TextureFormat format;
            switch (vkFormat)
            {
                case 9:
                case 15:
                    format = TextureFormat.R8;
                    break;
                case 23:
                case 29:
                    format = TextureFormat.RGB24;
                    break;
                case 37:
                case 43:
                    format = TextureFormat.RGBA32;
                    break;
                default:
                    return new TextureResult(ErrorCode.UnsupportedFormat);
            }
            // Supercompressed files, such as Basis Universal ones, fail here with
            // UnsupportedFormat, whereas KtxUnity transcodes them to a GPU format.
            if (supercompression != 0 || mipLevel >= levelCount)
            {
                return new TextureResult(ErrorCode.UnsupportedFormat);
            }
            int entry = HeaderSize + 24 * (int) mipLevel;
            long offset = BinaryPrimitives.ReadInt64LittleEndian(span.Slice(entry));
            long length = BinaryPrimitives.ReadInt64LittleEndian(span.Slice(entry + 8));
            width = Math.Max(1, width >> (int) mipLevel);
            height = Math.Max(1, height >> (int) mipLevel);
            Texture2D texture = new Texture2D(width, height, format, false, linear);
            texture.SetPixelData(span.Slice((int) offset, (int) length).ToArray(), 0, 0);
            texture.Apply(false, true);
            return new TextureResult(texture);
        }

        public void Dispose()
        {
        }
    }

    public enum ErrorCode
    {
        Success,
        UnsupportedFormat
    }

    public class TextureResult
    {
        public Texture2D texture;
        public ErrorCode errorCode;

        public TextureResult(Texture2D texture)
        {
            this.texture = texture;
        }

        public TextureResult(ErrorCode errorCode)
        {
            this.errorCode = errorCode;
        }
    }
}
