/*
 * Generic request body whose single email field is set by the constructor.
 */
using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of user/info_bymail.
    /// </summary>
    [Serializable]
    public class Email<T>
    {
        public T email;

        public Email(T email)
        {
            this.email = email;
        }
    }
}
