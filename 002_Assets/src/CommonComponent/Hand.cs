/*
 * Names the two hands, which select the left or right controller.
 */
namespace CommonComponent
{
    public enum Hand
    {
        Left,
        RIGHT
    }
}
