/*
 * Data container whose stored and exposed element types are both UserOnLineInfoStatus.
 */
using System;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserOnLineInfoList : DataContainer<UserOnLineInfoStatus, UserOnLineInfoStatus>
    {
    }
}
