/*
 * Tracking is either rotation only (3DoF) or rotation and position (6DoF).
 */
namespace CommonComponent
{
    public enum ControllerTrackingType
    {
        Tracking3Dof,
        Tracking6Dof
    }
}
