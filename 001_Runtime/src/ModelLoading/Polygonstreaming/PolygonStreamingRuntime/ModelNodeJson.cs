/*
 * Deserializes a streamed model's node tree from raw bytes, which may be compressed, and returns
 * it with the material table read from the same JSON text. Each node holds per-level arrays
 * indexed by level of detail (geometry, material and texture keys, triangle counts) plus its child
 * nodes. For documents whose version is below 0.0.3, ParseAsync first sets the root's surface area
 * from its bounding box. It then walks the tree recursively to make up triangle counts and split
 * the area among children.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ModelLoading;
using UnityEngine;

namespace Valsafen
{
    public class ModelNodeJson
    {
        public string version;
        public ModelNodeJson parent;
        public ModelNodeJson[] children;
        public BoundingBox boundingBox;
        public string[] geometry;
        public string[] material;
        public string[] colorMap;
        public string[] colorMapAlpha;
        public string[] normalMap;
        public string[] metRoughMap;
        public string[] emissiveMap;
        public string[] occlusionMap;
        public string[] diffuseMap;
        public string[] specularGlossinessMap;
        public int[] triangleCounts;
        /// <summary>
        /// Defaults to 1. For documents older than 0.0.3 the root's value is replaced by its
        /// bounding-box area, and each child below gets an equal share of its parent's area.
        /// </summary>
        public double surfaceArea = 1;

        /// <summary>
        /// Compares major, minor and patch in that order, and the first part that differs decides.
        /// Example: (0,1,0) against (0,0,3) differs at y, and 1 &gt; 0 gives true; (0,0,3) against
        /// itself reaches z and also gives true.
        /// </summary>
        private static bool VersionGreaterOrEqual(Vector3Int current, Vector3Int targetVersion)
        {
            if (current.x != targetVersion.x)
            {
                return current.x > targetVersion.x;
            }
            if (current.y != targetVersion.y)
            {
                return current.y > targetVersion.y;
            }
            return current.z >= targetVersion.z;
        }

        internal static async Task<Tuple<ModelNodeJson, Dictionary<string, XrgcMaterial>>> ParseAsync(byte[] data, bool isCompressed, CancellationToken cancellationToken)
        {
            return await ModelLoader.RunAsync(() =>
            {
                string jsonText;
                if (isCompressed)
                {
                    jsonText = Decompressor.DecompressToString(data);
                }
                else
                {
                    jsonText = System.Text.Encoding.UTF8.GetString(data);
                }
                // Checked once, after decoding. A cancellation seen here makes the lambda return
                // null instead of a tuple.
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
                var jsonObject = JsonSerializer.FromJson<ModelNodeJson>(jsonText);
                var version = ModelLoader.ParseVersion(jsonObject.version);
                if (!VersionGreaterOrEqual(version, new Vector3Int(0, 0, 3)))
                {
                    jsonObject.surfaceArea = jsonObject.boundingBox.GetSurfaceArea();
                    jsonObject.SetTriangleCountsForChildren();
                }
                // The same text is parsed a second time as a materials document, because the
                // materials field sits at the top level next to the node fields.
                XrgcMaterialsJson materialsJsonObject = JsonSerializer.FromJson<XrgcMaterialsJson>(jsonText);
                return Tuple.Create(jsonObject, materialsJsonObject.materials);
            }, cancellationToken);
        }

        /// <summary>
        /// Makes up one triangle count per geometry entry, starting at 50000 and dividing by 4
        /// between levels, so three entries give 50000, 12500, 3125. It then splits this node's
        /// surfaceArea evenly among its children and recurses; for example, area 12 with 3 children
        /// gives 4 each. Child bounding boxes are not consulted.
        /// </summary>
        void SetTriangleCountsForChildren()
        {
            if (geometry != null)
            {
                triangleCounts = new int[geometry.Length];
                var triangleCount = 50000;
                for (int i = 0; i < triangleCounts.Length; i++)
                {
                    triangleCounts[i] = triangleCount;
                    if (i != triangleCounts.Length - 1)
                    {
                        triangleCount /= 4;
                    }
                }
            }
            if (children != null)
            {
                var childArea = surfaceArea / children.Length;
                foreach (var child in children)
                {
                    child.surfaceArea = childArea;
                    child.SetTriangleCountsForChildren();
                }
            }
        }
    }
}
