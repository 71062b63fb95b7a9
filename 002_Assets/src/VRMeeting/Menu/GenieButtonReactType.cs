namespace VRMeeting.Menu
{
    /// <summary>
    /// Where the tablet opens a Genie button's menu.
    /// </summary>
    public enum GenieButtonReactType
    {
        /// <summary>
        /// MiddlePanel is the default (zero) value of this enum.
        /// </summary>
        MiddlePanel,
        LeftSubLayer,
        MidSubLayer,
        Hand,
        IndFront,
        AlignRightHandSide,
        Annotation,
        Custom,
        CustomAttached
    }
}
