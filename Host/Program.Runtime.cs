// The runtime part's root objects: a viewer camera, a StreamController and a StreamingModel streaming the sample model.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        /// <summary>Hash code the sample model's checksum is made from (001_Runtime/Data/sample/model.xrg).</summary>
        public const string SampleModelHashCode = "sample-model";

        static partial void JoinRuntime()
        {
            GameObject viewer = new GameObject("Main Camera");
            viewer.tag = "MainCamera";
            viewer.transform.position = new Vector3(0f, 0.5f, -3f);
            Camera camera = viewer.AddComponent<Camera>();

            StreamController controller = new GameObject("StreamController").AddComponent<StreamController>();
            controller.viewerCamera = camera;

            StreamingModel model = new GameObject("StreamingModel").AddComponent<StreamingModel>();
            model.streamController = controller;
            model.sourceUrl = BackendUrl + "/files/sample";
            model.hashCode = SampleModelHashCode;
        }
    }
}
