using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Valsafen;

namespace ModelLoading
{
    /// <summary>
    /// Decodes a mesh section (little-endian): int32 vertex count, int32 index count, int32 UV set count, int32 flags
    /// (1 = normals), int32 material JSON length; then float32 x,y,z positions, normals when flagged, float32 u,v per
    /// UV set, uint32 indices and the UTF-8 material JSON. The data is right-handed: x is mirrored and the winding
    /// reversed into Unity's space, as the node bounds are.
    /// </summary>
    internal static class ColliderLoader
    {
        /// <summary>
        /// The header is five int32 fields of 4 bytes each.
        /// </summary>
        public const int HeaderSize = 20;
        public const int NormalsFlag = 1;

        public static Task<MeshData2> DecodeAsync(byte[] bytes, BoundingBox bounds, CancellationToken token)
        {
            return ModelLoader.RunAsync(() => Decode(bytes), token);
        }

        private static MeshData2 Decode(byte[] bytes)
        {
            // The body is read in the order of the header's counts. Data shorter than those counts
            // make the span reads throw ArgumentOutOfRangeException.
            if (bytes == null || bytes.Length < HeaderSize)
            {
                throw new InvalidDataException("[ColliderLoader][A] Mesh data too short");
            }
            ReadOnlySpan<byte> span = bytes;
            int vertexCount = BinaryPrimitives.ReadInt32LittleEndian(span);
            int indexCount = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(4));
            int uvSetCount = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(8));
            int flags = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(12));
            int materialLength = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(16));
            // Each section starts where the previous one ended, so the read order must match the
            // layout: positions, normals, UV sets, indices, material.
            int position = HeaderSize;
            MeshData2 data = new MeshData2();
            data.Vertices = ReadVectors(span, ref position, vertexCount);
            if ((flags & NormalsFlag) != 0)
            {
                data.Normals = ReadVectors(span, ref position, vertexCount);
            }
            data.UvSets = new List<Vector2[]>();
            for (int set = 0; set < uvSetCount; set++)
            {
                Vector2[] uvs = new Vector2[vertexCount];
                // Each UV is two float32 values, 8 bytes.
                for (int i = 0; i < vertexCount; i++, position += 8)
                {
                    uvs[i] = new Vector2(ReadFloat(span, position), ReadFloat(span, position + 4));
                }
                data.UvSets.Add(uvs);
            }
            data.Triangles = new int[indexCount];
            // Positions 1 and 2 of each triangle swap: indices 0,1,2 land at 0,2,1 and indices
            // 3,4,5 land at 3,5,4.
            for (int i = 0; i < indexCount; i++, position += 4)
            {
                // (a, b, c) is stored as (a, c, b): the mirrored x turns the winding round.
                data.Triangles[i - i % 3 + (3 - i % 3) % 3] = (int) BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(position));
            }
            // The material JSON follows directly after the last index.
            if (materialLength > 0)
            {
                data.Material = JsonSerializer.FromJson<XrgcMaterial>(Encoding.UTF8.GetString(bytes, position, materialLength));
            }
            return data;
        }

        private static Vector3[] ReadVectors(ReadOnlySpan<byte> span, ref int position, int count)
        {
            Vector3[] vectors = new Vector3[count];
            for (int i = 0; i < count; i++, position += 12)
            {
                // Negating x mirrors the right-handed data into Unity's space.
                vectors[i] = new Vector3(-ReadFloat(span, position), ReadFloat(span, position + 4), ReadFloat(span, position + 8));
            }
            return vectors;
        }

        private static float ReadFloat(ReadOnlySpan<byte> span, int position)
        {
            return BinaryPrimitives.ReadSingleLittleEndian(span.Slice(position));
        }
    }
}
