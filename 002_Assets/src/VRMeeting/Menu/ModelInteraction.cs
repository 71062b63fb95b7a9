using System;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The interaction with a loaded 3D model (its members come with the files that use them).
    /// </summary>
    public class ModelInteraction : MonoBehaviour
    {
        /// <summary>A model file that loads no model.</summary>
        public class LoadFailedException : Exception
        {
            public enum Reason
            {
                noModel,
                gltfNotSupportedCompression
            }

            public readonly Reason reason;

            public LoadFailedException(Reason reason) : base("model load failed: " + reason)
            {
                this.reason = reason;
            }
        }
    }
}
