using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Lets JsonUtility read a JSON array: the array wrapped in an object.
    /// </summary>
    [Serializable]
    public class Wrapper<T>
    {
        public T[] array;
    }
}
