/*
 * A single read-only flag marking an item as a favorite.
 */
namespace FriendGraph
{
    public interface IFavorite
    {
        bool Favorite { get; }
    }
}
