using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of org/member: the account in the organisation.
    /// </summary>
    [Serializable]
    public class AccountIdAndOrgId<T1, T2>
    {
        public T1 acc_id;

        public T2 org_id;

        public AccountIdAndOrgId(T1 acc_id, T2 org_id)
        {
            this.acc_id = acc_id;
            this.org_id = org_id;
        }
    }
}
