namespace CommonComponent
{
    /// <summary>What a controller is drawn as: a headset's controller, or a phone used as the pointer.</summary>
    public enum VRControllerRenderModelType
    {
        Controller,
        Phone
    }
}
