namespace CommonComponent
{
    /// <summary>
    /// One controller's state at the time of an input (its members come with the files that read them).
    /// </summary>
    public struct ControllerInfo
    {
    }
}
