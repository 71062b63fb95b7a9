/*
 * A generic delegate that takes one argument and returns nothing.
 */
namespace CommonComponent
{
    public delegate void Callback<T>(T arg);
}
