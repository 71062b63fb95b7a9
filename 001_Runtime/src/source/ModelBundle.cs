/*
 * Plain holder pairing one model node with its mesh, an integer level, several texture maps and a
 * material; it has no logic of its own.
 */
namespace ModelLoading
{
    internal class ModelBundle
    {
        public ModelNode Node;
        public int Level;
        public UnityEngine.Mesh MeshAsset;
        /// <summary>
        /// Each texture stays null until assigned, and nothing here checks which maps are set.
        /// </summary>
        public UnityEngine.Texture2D MainTexture;
        public UnityEngine.Texture2D MetalRoughnessMap;
        public UnityEngine.Texture2D EmissiveMap;
        public UnityEngine.Texture2D OcclusionMap;
        public UnityEngine.Texture2D NormalMap;
        public UnityEngine.Texture2D DiffuseMap;
        public UnityEngine.Texture2D SpecularGlossinessMap;
        public Valsafen.XrgcMaterial MaterialAsset;
    }
}
