namespace CommonComponent
{
    /// <summary>
    /// What the controllers held when a button was pressed.
    /// </summary>
    public struct InputInfo
    {
        public ControllerInfo LeftControl;

        public ControllerInfo RightControl;
    }
}
