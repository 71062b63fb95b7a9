namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// The settings of a model's move/rotate/scale gizmo: whether it works along the world's axes or the model's own,
    /// and whether moves snap to the grid (the gizmo's handles are not drawn here).
    /// </summary>
    public class GizmoManager
    {
        public bool isUseWorldSpace;
        public bool isSpanToGrid;
    }
}
