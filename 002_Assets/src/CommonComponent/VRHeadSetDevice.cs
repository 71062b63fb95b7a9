namespace CommonComponent
{
    /// <summary>
    /// The headset (or the plain device, without one) the app runs on.
    /// </summary>
    public enum VRHeadSetDevice
    {
        Unknown,
        Vive,
        VivePro,
        VivePro2,
        Horus,
        Index,
        Focus,
        Oculus,
        OculusQuest,
        Sunrise,
        Hubble,
        Eyra,
        PurePc,
        PureMacOS,
        PureAndroid,
        PureIos,
    }
}
