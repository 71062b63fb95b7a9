namespace CommonComponent
{
    /// <summary>The headset rig (camera rig root, head and eye cameras) is built.</summary>
    public class CameraRigBuiltEvent
    {
    }
}
