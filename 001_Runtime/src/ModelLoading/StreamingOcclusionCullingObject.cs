/*
 * Decides, once on Initialize and then every frame, whether a node's bounding box can be seen from
 * the owning model's viewer camera. It stores the answer both as a bool and as 1 or 0. A viewer
 * inside the box always counts as seeing it. Otherwise the box is treated as a sphere around its
 * centre, and the angle to that centre, less the sphere's angular size, is compared with the
 * camera's field of view.
 */
using UnityEngine;
using Valsafen;

namespace ModelLoading
{
    /// <summary>Tells whether a streamed node can be seen from the viewer camera: its bounds lie in the camera's view cone.</summary>
    public class StreamingOcclusionCullingObject : MonoBehaviour
    {
        private BoundingBox bounds;
        private ModelImplementation model;

        public bool IsVisibleByCamera { get; private set; } = true;

        /// <summary>1 when visible, else 0.</summary>
        public double VisibilityPoint { get; private set; } = 1;

        public void Initialize(BoundingBox nodeBounds, ModelImplementation owner)
        {
            bounds = nodeBounds;
            model = owner;
            UpdateVisibility();
        }

        private void Update()
        {
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Until the model, its camera and its transform all exist, the last values are kept,
            // so a node starts out visible.
            if (model == null || model.ViewerCamera == null || model.GeometryTransform == null)
            {
                return;
            }
            Vector3 viewer = model.GetViewerLocalPosition();
            bool visible = bounds.ContainsPoint(viewer);
            if (!visible)
            {
                Transform camera = model.ViewerCamera.transform;
                Vector3 centre = model.GeometryTransform.localToWorldMatrix.MultiplyPoint(bounds.GetCentre());
                Vector3 toCentre = centre - camera.position;
                float radius = bounds.GetDimensions().magnitude * 0.5f;
                float angle = Vector3.Angle(camera.forward, toCentre);
                // This is the sphere's angular radius: radius 1 at distance 1 gives 45 degrees.
                // The floor keeps the distance positive.
                float spread = Mathf.Atan2(radius, Mathf.Max(toCentre.magnitude, 0.0001f)) * Mathf.Rad2Deg;
                // Unity's fieldOfView is the vertical full angle. With 60, a centre 80 degrees
                // off-axis and a spread of 30, the result 50 <= 60 counts as visible.
                visible = angle - spread <= model.ViewerCamera.fieldOfView;
            }
            IsVisibleByCamera = visible;
            VisibilityPoint = visible ? 1 : 0;
        }
    }
}
