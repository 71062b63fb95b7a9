/*
 * Drives a placed 3D model from event-bus messages. Each handler first checks that the event's
 * target is this GameObject, then updates the gizmo settings, the hidden flag, auto-rotation,
 * scale or pose. Scale and reset work against the placed pose kept in metadata, and each scale
 * change fires a ModelScaleChangedEvent with the new factor. Instances register in the static list
 * from Awake to OnDestroy, but they listen only between OnEnable and OnDisable.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Events.Gizmo3D;
using VRMeeting.Menu;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// The control of a placed 3D model: its gizmo's settings, whether the gizmo is hidden, auto-rotation, and the
    /// scale, reset and gizmo events aimed at it. It keeps the shared model's record (where it was placed, its
    /// co-owners) and its thumbnail. Every placed model's control is in modelControls, in the order they came.
    /// </summary>
    public class ModelControl : MonoBehaviour, IThumbnailCapturable
    {
        /// <summary>
        /// Static and shared by every instance; because removal happens only in OnDestroy, a
        /// disabled model stays listed.
        /// </summary>
        public static readonly List<ModelControl> modelControls = new List<ModelControl>();

        public GizmoManager gizmoManager = new GizmoManager();

        public bool isHideGizmo;

        [SerializeField]
        private float autoRotateDegreesPerSecond = 30f;

        /// <summary>
        /// Holds the placed position, rotation and scale, the auto-rotate flag, the control owner
        /// and the co-owner data; reset, ScaleRatio and removal all read it.
        /// </summary>
        internal ModelViewingDevice.ModelMetadata metadata = new ModelViewingDevice.ModelMetadata();

        internal ModelViewingDevice.ModelCoOwnerData modelCoOwnerData
        {
            get { return metadata.modelCoOwnerData; }
        }

        public Texture2D Thumbnail { get; set; }

        public bool IsAutoRotating
        {
            get { return metadata.isAutoRotating; }
        }

        /// <summary>The model's scale over the scale it was placed at.</summary>
        public float ScaleRatio
        {
            // Uses x alone: placed x 2 and current x 3 gives 1.5. A placed x of 0 yields infinity
            // or NaN from float division.
            get { return transform.localScale.x / metadata.modelInitScale.x; }
        }

        /// <summary>The sphere around the model's meshes (its place when it has none).</summary>
        public BoundingSphere GizmoBoundingSphere
        {
            get
            {
                // any marks whether a first corner has been seen, so min and max start from a real
                // point rather than the origin.
                bool any = false;
                Vector3 min = Vector3.zero;
                Vector3 max = Vector3.zero;
                foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
                {
                    if (null == filter.sharedMesh)
                    {
                        continue;
                    }
                    Bounds bounds = filter.sharedMesh.bounds;
                    // Only each mesh's local min and max corners are mapped to world space, not
                    // all eight corners of its box.
                    foreach (Vector3 corner in new[] { bounds.min, bounds.max })
                    {
                        Vector3 world = filter.transform.TransformPoint(corner);
                        min = any ? Vector3.Min(min, world) : world;
                        max = any ? Vector3.Max(max, world) : world;
                        any = true;
                    }
                }
                // Centre is the midpoint of the world box and radius half its diagonal: min
                // (0,0,0) and max (2,2,1) give centre (1,1,0.5) and radius 1.5. With no mesh, the
                // radius is 0 at the model's position.
                return any ? new BoundingSphere((min + max) * 0.5f, (max - min).magnitude * 0.5f) : new BoundingSphere(transform.position, 0f);
            }
        }

        /// <summary>The context menu of the TALRATIX (business) app: its buttons switch; else the older one with the unload button.</summary>
        public bool UseTalratixNewContextMenu()
        {
            return null != VRMeetingTALRATIXCommunityManager.instance && VRMeetingTALRATIXCommunityManager.instance.IsRetrievedUser;
        }

        /// <summary>The signed-in user may take the model off when it controls it and no co-owner shares it.</summary>
        public bool CanRemoveModel()
        {
            return metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id && modelCoOwnerData.IsCoOwnerEmpty();
        }

        public void SetInitScale(Vector3 inScale)
        {
            // Sets only the transform; metadata.modelInitScale is untouched, so reset and
            // ScaleRatio still use the recorded placed scale.
            transform.localScale = inScale;
        }

        private void Awake()
        {
            modelControls.Add(this);
        }

        private void OnDestroy()
        {
            modelControls.Remove(this);
        }

        private void OnEnable()
        {
            // The same delegates are removed in OnDisable, so a disabled model ignores these
            // events.
            EventBus.StartListeningEvent<ScaleModelEvent>(OnScaleModel);
            EventBus.StartListeningEvent<SetGizmoHiddenEvent>(OnSetGizmoHidden);
            EventBus.StartListeningEvent<SetWorldSpaceModeEvent>(OnSetWorldSpaceMode);
            EventBus.StartListeningEvent<SetSnapEnabledEvent>(OnSetSnapEnabled);
            EventBus.StartListeningEvent<ResetModelEvent>(OnResetModel);
            EventBus.StartListeningEvent<SetModelAutoRotateEvent>(OnSetModelAutoRotate);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ScaleModelEvent>(OnScaleModel);
            EventBus.StopListeningEvent<SetGizmoHiddenEvent>(OnSetGizmoHidden);
            EventBus.StopListeningEvent<SetWorldSpaceModeEvent>(OnSetWorldSpaceMode);
            EventBus.StopListeningEvent<SetSnapEnabledEvent>(OnSetSnapEnabled);
            EventBus.StopListeningEvent<ResetModelEvent>(OnResetModel);
            EventBus.StopListeningEvent<SetModelAutoRotateEvent>(OnSetModelAutoRotate);
        }

        private void Update()
        {
            if (IsAutoRotating)
            {
                // Multiplying on the left turns the model about world up, not its own axis; at 30
                // degrees per second and a 0.02 s frame it turns 0.6 degrees.
                transform.rotation = Quaternion.AngleAxis(autoRotateDegreesPerSecond * Time.deltaTime, Vector3.up) * transform.rotation;
            }
        }

        private void OnScaleModel(ScaleModelEvent theEvent)
        {
            if (theEvent.targetObject != gameObject)
            {
                return;
            }
            Debug.Log("[ModelControl][OnScaleModel] " + name + " x" + theEvent.scale);
            // Scale is absolute against the placed scale, not relative to the current one: factor
            // 2 on a placed (0.5,0.5,0.5) gives (1,1,1), whatever the size was before.
            transform.localScale = metadata.modelInitScale * theEvent.scale;
            // The factor sent equals ScaleRatio afterwards, since x becomes the placed x times the
            // factor.
            EventBus.TriggerEvent(new ModelScaleChangedEvent(gameObject, theEvent.scale));
        }

        private void OnSetGizmoHidden(SetGizmoHiddenEvent theEvent)
        {
            if (theEvent.targetObject == gameObject)
            {
                isHideGizmo = theEvent.hidden;
            }
        }

        private void OnSetWorldSpaceMode(SetWorldSpaceModeEvent theEvent)
        {
            if (theEvent.targetObject == gameObject)
            {
                gizmoManager.isUseWorldSpace = theEvent.useWorldSpace;
            }
        }

        private void OnSetSnapEnabled(SetSnapEnabledEvent theEvent)
        {
            if (theEvent.targetObject == gameObject)
            {
                gizmoManager.isSpanToGrid = theEvent.snapEnabled;
            }
        }

        private void OnSetModelAutoRotate(SetModelAutoRotateEvent theEvent)
        {
            if (theEvent.targetObject == gameObject)
            {
                metadata.isAutoRotating = theEvent.autoRotate;
            }
        }

        /// <summary>Back to where, how turned and how large the model was placed.</summary>
        private void OnResetModel(ResetModelEvent theEvent)
        {
            if (theEvent.targetObject != gameObject)
            {
                return;
            }
            Debug.Log("[ModelControl][OnResetModel] " + name);
            // Position, rotation and scale reset independently by their own flags; only the scale
            // reset fires the scale event.
            if (theEvent.resetPosition)
            {
                transform.position = metadata.modelInitPosition;
            }
            if (theEvent.resetRotation)
            {
                transform.rotation = metadata.modelInitRotation;
            }
            if (theEvent.resetScale)
            {
                transform.localScale = metadata.modelInitScale;
                // Factor 1, because the scale now equals the placed scale.
                EventBus.TriggerEvent(new ModelScaleChangedEvent(gameObject, 1f));
            }
        }
    }
}
