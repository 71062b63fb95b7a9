namespace CommonComponent
{
    /// <summary>The multiplayer network the app runs on.</summary>
    public enum NetworkType
    {
        None,
        Photon
    }
}
