/*
 * Holds one mesh's material, vertex, normal, triangle index and UV set arrays.
 */
using System.Collections.Generic;
using Valsafen;
using UnityEngine;

namespace ModelLoading;

internal class MeshData2
{
    public XrgcMaterial Material;
    internal Vector3[] Vertices;
    internal Vector3[] Normals;
    internal int[] Triangles;
    internal List<Vector2[]> UvSets;
}
