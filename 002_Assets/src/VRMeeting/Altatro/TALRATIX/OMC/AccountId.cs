using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body naming one account id or several.
    /// </summary>
    [Serializable]
    public class AccountId<T>
    {
        public T acc_id;

        public AccountId(T acc_id)
        {
            this.acc_id = acc_id;
        }
    }
}
