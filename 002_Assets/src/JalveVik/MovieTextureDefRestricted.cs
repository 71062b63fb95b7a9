namespace JalveVik
{
    /// <summary>The movie textures the app keeps, one each.</summary>
    public enum MovieTextureDefRestricted
    {
        BigScreen
    }
}
