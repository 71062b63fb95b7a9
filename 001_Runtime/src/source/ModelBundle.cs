namespace ModelLoading
{
    internal class ModelBundle
    {
        public ModelNode RenderSettings;
        public int Revision;
        public UnityEngine.Mesh MeshAsset;
        public UnityEngine.Texture2D MainTexture;
        public UnityEngine.Texture2D NormalMap;
        public UnityEngine.Texture2D SpecularMap;
        public UnityEngine.Texture2D EmissionMap;
        public UnityEngine.Texture2D OcclusionMap;
        public UnityEngine.Texture2D DetailMap;
        public UnityEngine.Texture2D LightmapTexture;
        public Valsafen.XrgcMaterial MaterialAsset;
    }
}
