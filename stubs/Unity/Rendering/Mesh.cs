// Stand-in of UnityEngine.Mesh and Mesh.MeshData: vertex streams, index data and submeshes held as bytes; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>What a mesh holds; shared by Mesh and its MeshData views.</summary>
    internal sealed class MeshStore
    {
        public VertexAttributeDescriptor[] Attributes = new VertexAttributeDescriptor[0];
        public byte[][] Streams = new byte[0][];
        public int VertexCount;
        public IndexFormat IndexFormat = IndexFormat.UInt16;
        public byte[] Indices = new byte[0];
        public List<SubMeshDescriptor> SubMeshes = new List<SubMeshDescriptor>();

        public void SetVertexBufferParams(int vertexCount, VertexAttributeDescriptor[] attributes)
        {
            VertexCount = vertexCount;
            Attributes = attributes.ToArray();
            Streams = new byte[attributes.Length == 0 ? 0 : attributes.Max(a => a.stream) + 1][];
            for (int s = 0; s < Streams.Length; s++)
            {
                Streams[s] = new byte[vertexCount * Stride(s)];
            }
        }

        public void SetIndexBufferParams(int indexCount, IndexFormat format)
        {
            IndexFormat = format;
            Indices = new byte[indexCount * (format == IndexFormat.UInt32 ? 4 : 2)];
        }

        private int Stride(int stream)
        {
            return Attributes.Where(a => a.stream == stream).Sum(a => a.Size);
        }

        private int Offset(VertexAttributeDescriptor attribute)
        {
            return Attributes.TakeWhile(a => a.attribute != attribute.attribute).Where(a => a.stream == attribute.stream).Sum(a => a.Size);
        }

        /// <summary>The attribute's values, one a vertex; empty when the mesh lacks it.</summary>
        public T[] Read<T>(VertexAttribute attribute) where T : struct
        {
            int index = Array.FindIndex(Attributes, a => a.attribute == attribute);
            if (index < 0)
            {
                return new T[0];
            }
            VertexAttributeDescriptor descriptor = Attributes[index];
            int stride = Stride(descriptor.stream);
            int offset = Offset(descriptor);
            T[] values = new T[VertexCount];
            for (int i = 0; i < VertexCount; i++)
            {
                values[i] = MemoryMarshal.Read<T>(Streams[descriptor.stream].AsSpan(i * stride + offset, descriptor.Size));
            }
            return values;
        }

        /// <summary>Classic API write: every attribute gets a stream of its own, in attribute order; null removes it.</summary>
        public void Write<T>(VertexAttribute attribute, int dimension, T[] values) where T : struct
        {
            if (values != null && attribute != VertexAttribute.Position && values.Length != VertexCount)
            {
                Debug.LogError("Mesh." + attribute + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            SortedDictionary<VertexAttribute, byte[]> data = new SortedDictionary<VertexAttribute, byte[]>();
            Dictionary<VertexAttribute, VertexAttributeDescriptor> descriptors = new Dictionary<VertexAttribute, VertexAttributeDescriptor>();
            bool resized = attribute == VertexAttribute.Position && values != null && values.Length != VertexCount;
            foreach (VertexAttributeDescriptor descriptor in Attributes)
            {
                if (!resized)
                {
                    data[descriptor.attribute] = ReadBytes(descriptor);
                    descriptors[descriptor.attribute] = descriptor;
                }
            }
            data.Remove(attribute);
            if (values != null)
            {
                VertexCount = values.Length;
                data[attribute] = MemoryMarshal.AsBytes(values.AsSpan()).ToArray();
                descriptors[attribute] = new VertexAttributeDescriptor(attribute, VertexAttributeFormat.Float32, dimension);
            }
            Attributes = new VertexAttributeDescriptor[data.Count];
            Streams = new byte[data.Count][];
            int stream = 0;
            foreach (KeyValuePair<VertexAttribute, byte[]> entry in data)
            {
                VertexAttributeDescriptor descriptor = descriptors[entry.Key];
                descriptor.stream = stream;
                Attributes[stream] = descriptor;
                Streams[stream++] = entry.Value;
            }
        }

        private byte[] ReadBytes(VertexAttributeDescriptor descriptor)
        {
            int stride = Stride(descriptor.stream);
            int offset = Offset(descriptor);
            byte[] bytes = new byte[VertexCount * descriptor.Size];
            for (int i = 0; i < VertexCount; i++)
            {
                Array.Copy(Streams[descriptor.stream], i * stride + offset, bytes, i * descriptor.Size, descriptor.Size);
            }
            return bytes;
        }

        public int ReadIndex(int i)
        {
            return IndexFormat == IndexFormat.UInt32 ? BitConverter.ToInt32(Indices, 4 * i) : BitConverter.ToUInt16(Indices, 2 * i);
        }

        public void WriteIndices(int[] indices, IndexFormat format)
        {
            SetIndexBufferParams(indices.Length, format);
            for (int i = 0; i < indices.Length; i++)
            {
                if (format == IndexFormat.UInt32)
                {
                    BitConverter.TryWriteBytes(Indices.AsSpan(4 * i), indices[i]);
                }
                else
                {
                    BitConverter.TryWriteBytes(Indices.AsSpan(2 * i), (ushort) indices[i]);
                }
            }
        }

        public int[] ReadTriangles()
        {
            List<int> triangles = new List<int>();
            foreach (SubMeshDescriptor subMesh in SubMeshes)
            {
                for (int i = 0; i < subMesh.indexCount; i++)
                {
                    triangles.Add(ReadIndex(subMesh.indexStart + i) + subMesh.baseVertex);
                }
            }
            return triangles.ToArray();
        }

        public NativeArray<T> View<T>(byte[] bytes) where T : struct
        {
            return new NativeArray<T>(bytes, 0, bytes.Length / Unsafe.SizeOf<T>());
        }
    }

    public sealed partial class Mesh : Object
    {
        internal MeshStore m_Store = new MeshStore();

        public IndexFormat indexFormat
        {
            get => m_Store.IndexFormat;
            set
            {
                int[] indices = Enumerable.Range(0, m_Store.Indices.Length / (m_Store.IndexFormat == IndexFormat.UInt32 ? 4 : 2)).Select(m_Store.ReadIndex).ToArray();
                m_Store.WriteIndices(indices, value);
            }
        }

        public int vertexCount => m_Store.VertexCount;

        public int subMeshCount => m_Store.SubMeshes.Count;

        public Vector3[] vertices
        {
            get => m_Store.Read<Vector3>(VertexAttribute.Position);
            set => m_Store.Write(VertexAttribute.Position, 3, value ?? new Vector3[0]);
        }

        public Vector3[] normals
        {
            get => m_Store.Read<Vector3>(VertexAttribute.Normal);
            set => m_Store.Write(VertexAttribute.Normal, 3, value);
        }

        /// <summary>The box around the vertices.</summary>
        public Bounds bounds
        {
            // The box is worked out from the positions on every read in this stub, so it always
            // matches the vertices, and a mesh without vertices gives an empty box. Unity instead
            // keeps stored bounds, which are updated when vertices are set or RecalculateBounds
            // runs and can lag after MeshData writes.
            get
            {
                Vector3[] positions = vertices;
                if (positions.Length == 0) return new Bounds();
                Vector3 min = positions[0], max = positions[0];
                foreach (Vector3 p in positions)
                {
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                Bounds b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }
        }

        public Vector2[] uv => m_Store.Read<Vector2>(VertexAttribute.TexCoord0);

        public int[] triangles
        {
            get => m_Store.ReadTriangles();
            set
            {
                m_Store.WriteIndices(value ?? new int[0], m_Store.IndexFormat);
                m_Store.SubMeshes = new List<SubMeshDescriptor> { new SubMeshDescriptor(0, m_Store.Indices.Length / (m_Store.IndexFormat == IndexFormat.UInt32 ? 4 : 2)) };
            }
        }

        public void SetUVs(int channel, Vector2[] uvs)
        {
            m_Store.Write(VertexAttribute.TexCoord0 + channel, 2, uvs);
        }

        public VertexAttributeDescriptor[] GetVertexAttributes()
        {
            return m_Store.Attributes.ToArray();
        }

        /// <summary>Area-weighted vertex normals from the triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] positions = vertices;
            int[] indices = triangles;
            Vector3[] result = new Vector3[positions.Length];
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                Vector3 a = positions[indices[i]];
                Vector3 face = Vector3.Cross(positions[indices[i + 1]] - a, positions[indices[i + 2]] - a);
                result[indices[i]] += face;
                result[indices[i + 1]] += face;
                result[indices[i + 2]] += face;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            normals = result;
        }

        /// <summary>
        /// This does nothing in this stub, so the mesh stays readable even when
        /// markNoLongerReadable is true. Unity uploads the mesh and, when that flag is true, frees
        /// its script-side copy, so later reads fail.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        public static MeshDataArray AcquireReadOnlyMeshData(Mesh mesh)
        {
            return new MeshDataArray(new[] { new MeshData(mesh.m_Store) });
        }

        public static MeshDataArray AllocateWritableMeshData(int meshCount)
        {
            return new MeshDataArray(Enumerable.Range(0, meshCount).Select(i => new MeshData(new MeshStore())).ToArray());
        }

        /// <summary>
        /// This stub takes only the first MeshData and ignores the flags, so no indices are checked
        /// and no bounds are stored. Unity checks the indices and recalculates bounds unless the
        /// flags say otherwise.
        /// </summary>
        public static void ApplyAndDisposeWritableMeshData(MeshDataArray data, Mesh mesh, MeshUpdateFlags flags = MeshUpdateFlags.Default)
        {
            mesh.m_Store = data[0].m_Store;
            data.Dispose();
        }

        public struct MeshDataArray : IDisposable
        {
            private MeshData[] m_Data;

            internal MeshDataArray(MeshData[] data)
            {
                m_Data = data;
            }


            public MeshData this[int index] => m_Data[index];

            public void Dispose()
            {
                m_Data = new MeshData[0];
            }
        }

        public struct MeshData
        {
            internal readonly MeshStore m_Store;

            internal MeshData(MeshStore store)
            {
                m_Store = store;
            }

            public IndexFormat indexFormat => m_Store.IndexFormat;

            public int vertexCount => m_Store.VertexCount;

            public VertexAttributeFormat GetVertexAttributeFormat(VertexAttribute attr)
            {
                return Array.Find(m_Store.Attributes, a => a.attribute == attr).format;
            }

            public void GetVertices(NativeArray<Vector3> outVertices)
            {
                outVertices.CopyFrom(m_Store.Read<Vector3>(VertexAttribute.Position));
            }

            public void GetNormals(NativeArray<Vector3> outNormals)
            {
                outNormals.CopyFrom(m_Store.Read<Vector3>(VertexAttribute.Normal));
            }

            public void GetUVs(int channel, NativeArray<Vector2> outUVs)
            {
                outUVs.CopyFrom(m_Store.Read<Vector2>(VertexAttribute.TexCoord0 + channel));
            }

            public int subMeshCount
            {
                get => m_Store.SubMeshes.Count;
                set
                {
                    while (m_Store.SubMeshes.Count < value)
                    {
                        m_Store.SubMeshes.Add(new SubMeshDescriptor());
                    }
                    m_Store.SubMeshes.RemoveRange(value, m_Store.SubMeshes.Count - value);
                }
            }

            public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes)
            {
                m_Store.SetVertexBufferParams(vertexCount, attributes);
            }

            public void SetIndexBufferParams(int indexCount, IndexFormat format)
            {
                m_Store.SetIndexBufferParams(indexCount, format);
            }

            public NativeArray<T> GetVertexData<T>(int stream = 0) where T : struct
            {
                return m_Store.View<T>(m_Store.Streams[stream]);
            }

            public NativeArray<T> GetIndexData<T>() where T : struct
            {
                return m_Store.View<T>(m_Store.Indices);
            }

            public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = MeshUpdateFlags.Default)
            {
                // This stub stores the descriptor as given and ignores the flags. Unity's
                // SetSubMesh also works out the submesh's bounds, first vertex and vertex count
                // from its indices.
                m_Store.SubMeshes[index] = desc;
            }
        }
    }
}
