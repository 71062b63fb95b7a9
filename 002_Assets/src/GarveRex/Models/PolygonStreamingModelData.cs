/*
 * Holds the author's streaming settings for one model as public serialized fields with starting
 * values; the component has no logic of its own, so how each value is used depends entirely on the
 * code that reads this component.
 */
using ModelLoading;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>The author's settings of a polygon-streaming model placed in a custom scene.</summary>
    public class PolygonStreamingModelData : MonoBehaviour
    {
        public string sourceURL;
        public NormalsMode normalOption = NormalsMode.OriginalVertexNormals;
        public float qualityPriority = 1f;
        public bool lightProbeUsage = true;
        public int triangleBudget = 150000;
        public float distanceFactor = 1.1f;
        public float closeUpDistance = 3f;
        public float closeUpDistanceFactor = 5f;
        public StreamController.DistanceMode distanceTo = StreamController.DistanceMode.BoundingBox;
        public float maxDownloadSizeInMB = 4f;
        public float maximumQuality = 7f;
        public bool occlusionCulling = true;
        public bool timeSlicing = true;
        public int raysPerFrame = 256;
    }
}
