using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>A spawn point of a custom scene: avatars appear within radius of go.</summary>
    [Serializable]
    public class SpawInfo
    {
        public GameObject go;
        /// <summary>
        /// The spread around go, in world units.
        /// </summary>
        public float radius;
    }
}
