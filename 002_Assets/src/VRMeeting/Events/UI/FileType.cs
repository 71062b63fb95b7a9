namespace VRMeeting.Events.UI
{
    /// <summary>
    /// The kind of a file of the content browser: documents, media and the model formats.
    /// </summary>
    public enum FileType
    {
        Unknown,
        Pdf,
        PowerPoint,
        Picture,
        Movie,
        Video,
        Model_Fbx,
        Model_Obj,
        Model_glTF,
        AssetBundle,
        Polygon_Streaming
    }
}
