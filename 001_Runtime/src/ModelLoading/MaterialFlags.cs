namespace ModelLoading
{
    /// <summary>How the nodes of a streamed model are rendered.</summary>
    public class MaterialFlags
    {
        public NormalsMode normals = NormalsMode.OriginalVertexNormals;
        public bool customMaterials;
        public bool lightProbeUsage;
    }
}
