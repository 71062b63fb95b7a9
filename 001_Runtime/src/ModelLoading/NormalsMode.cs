namespace ModelLoading
{
    /// <summary>Which normals a streamed mesh is shown with.</summary>
    public enum NormalsMode
    {
        OriginalVertexNormals,
        GeneratedVertexNormals,
        NoNormals
    }
}
