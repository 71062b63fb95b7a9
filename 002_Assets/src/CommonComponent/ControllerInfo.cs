namespace CommonComponent
{
    /// <summary>
    /// One controller's state at the time of an input: the controller it came from and what its ray hit, if anything.
    /// </summary>
    public struct ControllerInfo
    {
        public ControllerManager controlManager;

        public UnityEngine.RaycastHit? raycastHit;
    }
}
