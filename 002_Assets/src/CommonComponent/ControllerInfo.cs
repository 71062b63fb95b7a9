namespace CommonComponent
{
    /// <summary>
    /// One controller's state at the time of an input: the controller it came from.
    /// </summary>
    public struct ControllerInfo
    {
        public ControllerManager controlManager;
    }
}
