// Stand-in for Unity's Mesh.GetTriangles and SkinnedMeshRenderer: a sub-mesh's triangle indices, the skinned mesh a renderer holds.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh
    {
        public int[] GetTriangles(int submesh)
        {
            Rendering.SubMeshDescriptor subMesh = m_Store.SubMeshes[submesh];
            List<int> triangles = new List<int>();
            for (int i = 0; i < subMesh.indexCount; i++)
            {
                triangles.Add(m_Store.ReadIndex(subMesh.indexStart + i) + subMesh.baseVertex);
            }
            return triangles.ToArray();
        }
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
