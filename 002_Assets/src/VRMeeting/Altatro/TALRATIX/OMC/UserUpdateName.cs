using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of user/update_name: the new display name.
    /// </summary>
    [Serializable]
    public class UserUpdateName<T>
    {
        public T name;

        public UserUpdateName(T name)
        {
            this.name = name;
        }
    }
}
