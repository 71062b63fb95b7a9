using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>The audio source whose settings the voices heard in one region take.</summary>
    [Serializable]
    public class AudioRegionSetting
    {
        public string regionId;
        /// <summary>
        /// Its settings are the ones copied; the source itself is not the one that plays.
        /// </summary>
        public AudioSource voiceAudioSourceSetting;
    }
}
