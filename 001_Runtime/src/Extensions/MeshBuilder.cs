/*
 * Converts decoded mesh data (MeshData2) into Unity meshes, either through the classic Mesh
 * property setters or through the writable MeshData API. CreateMeshFromArrays puts each attribute
 * in its own vertex stream and writes positions as raw 16-bit words, splitting every 32-bit float
 * into two ushorts. RebuildMeshFromVertexData reverses this: it builds a mesh, reads it back
 * through read-only MeshData, joins ushort pairs into floats when positions are not Float32, and
 * rebuilds the mesh from the recovered arrays. The split and join helpers use the machine's byte
 * order, so they are exact inverses of each other. Meshes with more than 65535 vertices switch to
 * 32-bit indices.
 */
namespace ModelLoading
{
    using System;
    using UnityEngine;
    using UnityEngine.Rendering;
    using Unity.Collections;
    using System.Text;
    using System.Collections.Generic;
    using Valsafen;
    using Localization;

    using Object = UnityEngine.Object;
    

    internal static class MeshConverter
    {
        public static Mesh CreateMeshFromData(MeshData2 data)
        {
            if (data == null)
            {
                return null;
            }
            Mesh mesh = new Mesh();
            // 16-bit indices cannot address vertices past 65535, so the format has to change
            // before triangles are assigned, or those indices would be rejected.
            if (data.Vertices != null && data.Vertices.Length > ushort.MaxValue)
            {
                mesh.indexFormat = IndexFormat.UInt32;
            }
            // Vertices go in before triangles because Unity checks triangle indices against the
            // current vertex count.
            mesh.vertices = data.Vertices;
            mesh.triangles = data.Triangles;
            mesh.normals = data.Normals;
            if (data.UvSets != null)
            {
                // UV set i goes to texture channel i, in list order.
                for (int i = 0; i < data.UvSets.Count; i++)
                {
                    mesh.SetUVs(i, data.UvSets[i]);
                }
            }
            // Passing false keeps the CPU-side copy readable, so the mesh can still be read back
            // afterwards.
            mesh.UploadMeshData(false);
            return mesh;
        }

        /// <summary>
        /// Unlike CreateMeshFromData, this reads data's fields without a null check and takes the
        /// writable-MeshData path.
        /// </summary>
        public static Mesh CreateMesh(MeshData2 data) {
            return CreateMeshFromArrays(data.Vertices,data.Normals,data.Triangles,data.UvSets);
        }
        
        /// <summary>
        /// Only UV channel 0 is read back, so any further UV sets in data are missing from the
        /// rebuilt mesh.
        /// </summary>
        public static Mesh RebuildMeshFromVertexData(MeshData2 data) {
            Mesh mesh = CreateMeshFromData(data);

            foreach (var str in (mesh.GetVertexAttributes())) {
                Debug.Log($"{StringResources.DecodedString37()}"+ str.ToString());
            }
            // meshData is a view into meshDataArray, so the array is disposed only after every
            // read is done.
            var meshDataArray = Mesh.AcquireReadOnlyMeshData (mesh);
            var meshData = meshDataArray [0];
            Debug.Log(meshData.indexFormat);
            Vector3[] vertices;
            // Setter-built meshes store Float32 positions, so the first branch is the usual one.
            // The other branch reads stream 0 as 16-bit words, six per vertex; for example, 60
            // words give 10 vertices.
            if (meshData.GetVertexAttributeFormat(VertexAttribute.Position)==VertexAttributeFormat.Float32) {
                var verts = new NativeArray<Vector3>(meshData.vertexCount, Allocator.Temp);
                meshData.GetVertices(verts);
                vertices = verts.ToArray ();
                verts.Dispose();
                Debug.Log($"{StringResources.DecodedString38()}");
            } else {
                Debug.Log($"{StringResources.DecodedString39()}");
            
                var verts = meshData.GetVertexData <ushort> (0);
                var packedVertexCount=verts.Length/6;
                vertices=new Vector3[packedVertexCount];
                Debug.Log($"{StringResources.DecodedString40()}{packedVertexCount}");
                for(int i=0;i<vertices.Length;i++) {
                    var j = i*6;
                    // Stops at the last complete group of six words.
                    if (j+6>verts.Length) {
                        Debug.Log($"{StringResources.DecodedString41()}");
                        break;
                    }
                    var nat = verts.Slice(i*6,6);
                    Debug.Log(string.Format($"{StringResources.DecodedString42()}",i*6,6));
                    // Resolves to the NativeSlice overload, which joins the three word pairs into
                    // x, y and z.
                    ReadVector3(nat, out vertices[i]);
                }

            }
            var nativeNormals = new NativeArray<Vector3>(meshData.vertexCount, Allocator.Temp);
            meshData.GetNormals(nativeNormals);
            // NativeArray.CopyTo requires equal lengths, so this expects data.Normals to hold one
            // normal per vertex.
            var normals = new Vector3[data.Normals.Length];
        
            nativeNormals.CopyTo(normals);
            nativeNormals.Dispose();

            // 16-bit indices are widened to int so that both formats can feed
            // CreateMeshFromArrays.
            var indices = meshData.indexFormat==IndexFormat.UInt32 ? meshData.GetIndexData <int>().ToArray() : Array.ConvertAll(meshData.GetIndexData <ushort>().ToArray(), i => (int)i);

            List<Vector2[]> uvSets = new List<Vector2[]> ();
            var uv0 = new NativeArray<Vector2>(meshData.vertexCount, Allocator.Temp);
            meshData.GetUVs(0, uv0);
            uvSets.Add(uv0.ToArray());
            uv0.Dispose();
            
            var rebuiltMesh= CreateMeshFromArrays(vertices, normals, indices, uvSets);
            meshDataArray.Dispose();
            return rebuiltMesh;
        }

        /// <summary>
        /// Splits the words into groups of six and drops any remainder; for example, 14 words give
        /// 2 vectors.
        /// </summary>
        unsafe static void ReadVector3(NativeArray<ushort> nat, out Vector3[] results) {
            var vectorCount=nat.Length/6;
            results = new Vector3[vectorCount];
            for(int i=0;i<vectorCount;i++) {
                ReadVector3(nat.Slice(i*6,6),out results[i]);
            }
        }
        
        /// <summary>
        /// Returns null when vertices is null. Otherwise every attribute gets its own stream:
        /// position, then normals if present, then the UV sets.
        /// </summary>
        public static Mesh CreateMeshFromArrays(Vector3[] vertices, Vector3[] normals, int[] triangles, List<Vector2[]> uvs) {
            
            if (vertices == null) {
                return null;
            }

            var meshDataArray = Mesh.AllocateWritableMeshData(1);
            var meshData = meshDataArray[0];
            int stream = 0;
            // The default descriptor is Position, Float32, dimension 3, and stream++ puts it on
            // stream 0.
            var vertexAttributesList = new List<VertexAttributeDescriptor>()
            {
                new VertexAttributeDescriptor(stream: stream++), // Vector3 position
            };

            
            var normalsStream = -1;
            if (normals != null && normals.Length>0) {
                // Each attribute has its own stream, so the list count equals the next stream
                // index.
                normalsStream=vertexAttributesList.Count;
                vertexAttributesList.Add(new VertexAttributeDescriptor(VertexAttribute.Normal, dimension: 3, stream: stream++ ));
            }

        
            // Stream of the first UV set: 2 with normals (position 0, normals 1), and 1 without.
            var uvs0Offset = vertexAttributesList.Count;


            // At most eight UV sets, TexCoord0 to TexCoord7; any further sets are ignored.
            if (uvs != null)
                for (int k = 0; k < uvs.Count && k < 8; k++)
                    vertexAttributesList.Add (new VertexAttributeDescriptor (VertexAttribute.TexCoord0 + k, VertexAttributeFormat.Float32, 2, stream: stream++));


            meshData.SetVertexBufferParams(vertices.Length, vertexAttributesList.ToArray());
            // For example, 70000 vertices need UInt32 indices and 60000 fit UInt16.
            var indexFormat = (vertices.Length > ushort.MaxValue) ? IndexFormat.UInt32 : IndexFormat.UInt16;

            meshData.SetIndexBufferParams(triangles.Length, indexFormat);
            
            // position stream
            var verts = meshData.GetVertexData <ushort> ();
            
            Debug.Log(verts.Length);

            // A Float32 x3 position is 12 bytes, or six ushorts, so vertex i fills words i*6 to
            // i*6+5; vertex 3 starts at word 18.
            for(int i=0;i<vertices.Length;i++) {
                var nat = verts.Slice(i*6,6);
                Debug.Log(string.Format($"{StringResources.DecodedString42()}",i*6,6));
                EncodeVector3Slice(vertices[i], nat);
            }
            if (normalsStream!=-1) {
                // CopyFrom requires normals to have exactly one entry per vertex.
                meshData.GetVertexData<Vector3>(normalsStream).CopyFrom(normals);
            }
            // indices stream
            if (indexFormat == IndexFormat.UInt16) meshData.GetIndexData <ushort> ().CopyFrom (Array.ConvertAll(triangles, i => (ushort)i));
            else meshData.GetIndexData <int> ().CopyFrom (triangles);
            meshData.subMeshCount = 1;
            // A single submesh covers every index, starting at offset 0.
            meshData.SetSubMesh(0, new SubMeshDescriptor(0, triangles.Length));
            if (uvs != null)
                for (int i = 0; i < uvs.Count && i < 8; i++) {
                    // UV set i goes to stream uvs0Offset+i; each set must have one entry per
                    // vertex.
                    meshData.GetVertexData <Vector2> (uvs0Offset + i).CopyFrom(uvs[i]);
                }
            var mesh = new Mesh();
            if (vertices.Length > ushort.MaxValue)
                mesh.indexFormat = IndexFormat.UInt32;

            // Applies the buffers to mesh and disposes meshDataArray, so meshData must not be used
            // after this.
            Mesh.ApplyAndDisposeWritableMeshData(meshDataArray, mesh);
            return mesh;
        }

        /// <summary>
        /// Word pairs (0,1), (2,3) and (4,5) become x, y and z, matching the layout that
        /// EncodeVector3Slice writes.
        /// </summary>
        private static void ReadVector3(NativeSlice<ushort> slice,out Vector3 vertice)
        {
            vertice = new Vector3(
                UnpackHalfFloats(slice[0],slice[1]),
                UnpackHalfFloats(slice[2],slice[3]),
                UnpackHalfFloats(slice[4],slice[5])
                );
        }

        /// <summary>
        /// The caller must pass at least six words, or the indexing throws.
        /// </summary>
        internal static void DecodeVector3Span( ReadOnlySpan<ushort> slice, out Vector3 vertice)
        {
            vertice = new Vector3(
                UnpackHalfFloats(slice[0],slice[1]),
                UnpackHalfFloats(slice[2],slice[3]),
                UnpackHalfFloats(slice[4],slice[5])
                );
        }

    

        /// <summary>
        /// Combines two ushort halves back into a float
        /// </summary>
        internal static unsafe float UnpackHalfFloats(ushort low, ushort high) {
            // Reassembles a 32-bit float, not a half-precision one: low is placed at the lower
            // address and the four bytes are read in machine order, which makes this the inverse
            // of SplitFloat. On little-endian, 1.0f comes from low 0x0000 and high 0x3F80.
            ushort* f = stackalloc ushort[2];
            f[0]=low;
            f[1]=high;
            var s2 = new Span<ushort>(f,2);
            var result=System.Runtime.InteropServices.MemoryMarshal.AsBytes(s2);
            return BitConverter.ToSingle(result);
        }

    
        /// <summary>
        /// Write a Vector3 into a ushort[6]
        /// </summary>
        public static void EncodeVector3(Vector3 vertice,Span<ushort> slice) {
            // Spans shorter than six words are rejected before anything is written.
            if (slice==null|| slice.Length<6) {
                throw new ArgumentException($"{StringResources.DecodedString43()}",$"{StringResources.DecodedString9()}");
            }
            SplitFloat(vertice.x,out slice[0],out slice[1]);
            SplitFloat(vertice.y,out slice[2],out slice[3]);
            SplitFloat(vertice.z,out slice[4],out slice[5]);
        }

        public static void EncodeVector3Slice(Vector3 vertice,NativeSlice<ushort> result) {
            if (result.Length<6)
                throw new ArgumentException($"{StringResources.DecodedString43()}",$"{StringResources.DecodedString9()}");
            // x goes to words 0–1, y to words 2–3 and z to words 4–5.
            WriteFloatToSlice(vertice.x,result,0);
            WriteFloatToSlice(vertice.y,result,2);
            WriteFloatToSlice(vertice.z,result,4);


        }
        /// <summary>
        /// Write a float into a ushort[2]
        /// </summary>
        public static void SplitFloat(float fl,out ushort low,out ushort high) {
            // low is the first two bytes of the float in memory order and high is the next two.
            var b1=BitConverter.GetBytes(fl);
            var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte,ushort>(b1);
            low=result[0];
            high=result[1];
        }
        /// <summary>
        /// Writes words index and index+1, so the caller must leave room for both.
        /// </summary>
        public static void WriteFloatToSlice(float fl,NativeSlice<ushort> slice,int index) {
            var b1=BitConverter.GetBytes(fl);
            var result = System.Runtime.InteropServices.MemoryMarshal.Cast<byte,ushort>(b1);
            slice[index]=result[0];
            slice[index+1]=result[1];
        
        }
    }
}
