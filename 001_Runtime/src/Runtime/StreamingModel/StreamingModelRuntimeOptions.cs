/*
 * Inspector-serialized settings for a streamed model; qualityPriority defaults to 1 and the slider
 * limits it to 0–100.
 */
using UnityEngine;

namespace Valsafen {
[System.Serializable]
public class StreamingModelRuntimeOptions {
    [Tooltip("Quality Priority can be set up where 0 denotes the highest priority, 1 stands for the lowest priority, and any number greater than 1 signifies a priority higher than 1 but lower than 0.")]
    [Range (0, 100)] public int qualityPriority = 1;
    
}
}
