/*
 * Once at start, logs the total triangle count of every mesh under this object, counting both
 * MeshFilter meshes and skinned meshes.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class PolygonCount : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        int polyCount = 0;

        MeshFilter[] meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            for (int n = 0; n < meshFilter.sharedMesh.subMeshCount; n++)
            {
                // Index lists hold three indices per triangle, so a submesh with 36 indices adds
                // 12. Each submesh is counted separately.
                polyCount += meshFilter.sharedMesh.GetTriangles(n).Length / 3;
            }
        }

        // Skinned meshes have no MeshFilter, so they are read through the renderer's shared mesh.
        SkinnedMeshRenderer[] smeshFilters = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer meshFilter in smeshFilters)
        {
            for (int n = 0; n < meshFilter.sharedMesh.subMeshCount; n++)
            {
                polyCount += meshFilter.sharedMesh.GetTriangles(n).Length / 3;
            }
        }


        Debug.Log("triangles=" + polyCount);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
