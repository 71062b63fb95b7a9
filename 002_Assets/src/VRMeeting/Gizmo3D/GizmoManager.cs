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

        /// <summary>The grid's step, in metres, that snapped moves keep to.</summary>
        public float gridSize = 0.1f;
    }
}
