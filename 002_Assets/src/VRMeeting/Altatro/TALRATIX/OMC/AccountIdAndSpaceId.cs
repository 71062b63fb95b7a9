using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of user/is_space_member: the account and the space (or building) it may belong to.
    /// </summary>
    [Serializable]
    public class AccountIdAndSpaceId<T1, T2, T3>
    {
        public T1 acc_id;

        public T2 space_id;

        public T3 is_building;

        public AccountIdAndSpaceId(T1 acc_id, T2 space_id, T3 is_building)
        {
            this.acc_id = acc_id;
            this.space_id = space_id;
            this.is_building = is_building;
        }
    }
}
