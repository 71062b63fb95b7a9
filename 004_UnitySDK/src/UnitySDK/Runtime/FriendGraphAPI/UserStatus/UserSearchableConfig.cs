/*
 * Exposes a user's Searchable setting as a read-only bool.
 */
using Cysharp.Threading.Tasks;
namespace FriendGraph
{
    public interface ISearchable
    {
        bool Searchable { get; }
    }
}
