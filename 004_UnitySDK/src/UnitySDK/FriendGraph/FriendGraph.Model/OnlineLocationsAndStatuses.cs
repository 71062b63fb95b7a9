/*
 * Data container of UserOnLineInfoStatus items using the single-type DataContainer form.
 */
using System;

namespace FriendGraph.Model
{
    [Serializable]
    public class OnlineLocationsAndStatuses : DataContainer<UserOnLineInfoStatus>
    {
    }
}
