using System;

namespace GarveRex.Models
{
    public enum ChairStyleType
    {
        Default,
        Office,
        Sofa,
        Stool
    }

    /// <summary>The chair that avatars sit on in one region of a custom scene.</summary>
    [Serializable]
    public class ChairStyle
    {
        public string regionId;
        public ChairStyleType chairStyleType;
    }
}
