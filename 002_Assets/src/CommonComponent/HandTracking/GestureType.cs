/*
 * Gestures that GestureChecker compares each hand's current gesture against.
 */
namespace CommonComponent.HandTracking
{
    public enum GestureType
    {
        None,
        Victory
    }
}
