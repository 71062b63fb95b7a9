using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body naming an organisation.
    /// </summary>
    [Serializable]
    public class OrgId<T>
    {
        public T org_id;

        public OrgId(T org_id)
        {
            this.org_id = org_id;
        }
    }
}
