/*
 * Moves, rotates and scales a model in small steps for as long as a context-menu button is held,
 * and the step grows the longer the hold lasts. The press-down handlers put a base speed into the
 * shared changeSpeed field. For position and rotation they also reset deltaVec3 and tell
 * ModelContextMenuController that an interaction has started; the matching press-up handlers reset
 * again and stop it. Each per-frame Pressed handler sends changeSpeed times the frame time to the
 * controller, then raises changeSpeed by its acceleration, so speed grows linearly with hold time.
 * Enabling and disabling the component raise focus events that carry the GameObject name.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu.ContextMenu
{
// The script to control the position, rotation and scale of the model while the menu buttons are held
    public class ModelTransformAdjuster : MonoBehaviour
    {

        /// <summary>
        /// Receives every move, rotate and scale request; when it is unassigned, each forwarding
        /// method logs an error and skips the request instead of throwing.
        /// </summary>
        [SerializeField] private ModelContextMenuController modelContextMenuController;
        
        /// <summary>
        /// Current step speed, shared by every handler. Each press-down sets the base for its kind
        /// (0.1 for scale, 1 for position, 100 for rotation), and each held frame raises it.
        /// </summary>
        private float changeSpeed = 0.1f;
        
        /// <summary>
        /// Added to changeSpeed per second of holding a position button: starting from 1, one
        /// second of holding gives a rate of about 6 units per second.
        /// </summary>
        [SerializeField] private float positionAccerleration = 5.0f;
        
        /// <summary>
        /// Same for rotation: starting from 100, one second of holding raises the rate to about
        /// 150.
        /// </summary>
        [SerializeField] private float rotationAccerleration = 50.0f;
        
        /// <summary>
        /// Same for scale: starting from 0.1, one second of holding raises the rate to about 1.1
        /// per second.
        /// </summary>
        [SerializeField] private float scaleAccerleration = 1.0f;
        
        /// <summary>
        /// Delta passed to the controller. Each handler writes only its own axis, so the other
        /// components keep what they held since the last press-down or press-up reset.
        /// </summary>
        private Vector3 deltaVec3 = Vector3.zero;

        /// <summary>
        /// Announces focus with this GameObject's name, so listeners can tell which menu gained
        /// focus; OnDisable announces the matching leave.
        /// </summary>
        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
        }

        /// <summary>
        /// Unlike the position and rotation press-down handlers, this resets only the speed.
        /// deltaVec3 is untouched and no interaction start is sent, because scale changes go
        /// through a float rather than the vector.
        /// </summary>
        public void OnScaleChangePressedDown()
        {
            changeSpeed = 0.1f;
        }

        public void OnPositionChangePressedDown()
        {
            changeSpeed = 1.0f;
            deltaVec3 = Vector3.zero;
            StartModelInteraction();
        }

        /// <summary>
        /// Because the speed and vector are reset on release as well as on press, a later handler
        /// starts from the base speed and a zero vector even when no press-down came before it.
        /// </summary>
        public void OnPositionChangePressedUp()
        {
            changeSpeed = 1.0f;
            deltaVec3 = Vector3.zero;
            StopModelInteraction();
        }

        public void OnRotationChangePressedDown()
        {
            changeSpeed = 100.0f;
            deltaVec3 = Vector3.zero;
            StartModelInteraction();
        }

        public void OnRotationChangePressedUp()
        {
            changeSpeed = 100.0f;
            deltaVec3 = Vector3.zero;
            StopModelInteraction();
        }

        /// <summary>
        /// Marks the start of a held interaction on the controller; the press-up handlers pair it
        /// with StopModelInteraction.
        /// </summary>
        private void StartModelInteraction()
        {
            if (modelContextMenuController == null)
            {
                Debug.LogError("[ModelTransformAdjustController][StartModelInteraction] ModelContextMenuController is null");
                return;
            }
            modelContextMenuController.StartModelInteraction();
        }

        private void StopModelInteraction()
        {
            if (modelContextMenuController == null)
            {
                Debug.LogError("[ModelTransformAdjustController][StopModelInteraction] ModelContextMenuController is null");
                return;
            }
            modelContextMenuController.StopModelInteraction();
        }

        /// <summary>
        /// Called every frame while held. At 60 frames per second the first call adds 0.1 × 0.0167
        /// ≈ 0.0017 to the scale, and the speed rises to about 0.117.
        /// </summary>
        public void OnScaleUpPressed()
        {
            AddToModelScale(changeSpeed * Time.deltaTime);
            changeSpeed += scaleAccerleration * Time.deltaTime;
        }

        public void OnScaleDownPressed()
        {
            AddToModelScale(-changeSpeed * Time.deltaTime);
            changeSpeed += scaleAccerleration * Time.deltaTime;
        }

        public void OnPositionXUpPressed()
        {
            // The step uses the speed before acceleration is added, so the first frame uses the
            // base speed. At 60 fps this moves 1 × 0.0167 ≈ 0.017 along X, then the speed becomes
            // about 1.083.
            deltaVec3.x = changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnPositionXDownPressed()
        {
            deltaVec3.x = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnPositionYUpPressed()
        {
            deltaVec3.y = changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnPositionYDownPressed()
        {
            deltaVec3.y = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnPositionZUpPressed()
        {
            deltaVec3.z = changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnPositionZDownPressed()
        {
            deltaVec3.z = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(deltaVec3, Vector3.zero);
            changeSpeed += positionAccerleration * Time.deltaTime;
        }

        public void OnRotationXUpPressed()
        {
            // Rotation deltas go in the second argument with a zero position delta. At 60 fps the
            // first frame sends about 100 × 0.0167 ≈ 1.67 around X, and the speed rises to about
            // 100.83.
            deltaVec3.x = changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        public void OnRotationXDownPressed()
        {
            deltaVec3.x = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        public void OnRotationYUpPressed()
        {
            deltaVec3.y = changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        public void OnRotationYDownPressed()
        {
            deltaVec3.y = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        public void OnRotationZUpPressed()
        {
            deltaVec3.z = changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        public void OnRotationZDownPressed()
        {
            deltaVec3.z = -changeSpeed * Time.deltaTime;
            AddToModelPosRot(Vector3.zero, deltaVec3);
            changeSpeed += rotationAccerleration * Time.deltaTime;
        }

        /// <summary>
        /// Forwards a position delta and a rotation delta together; callers pass Vector3.zero for
        /// the one they are not changing.
        /// </summary>
        private void AddToModelPosRot(Vector3 positionDelta, Vector3 rotationDelta)
        {
            if (modelContextMenuController == null)
            {
                Debug.LogError("[ModelTransformAdjustController][AddToModelPosRot] ModelContextMenuController is null");
                return;
            }
            modelContextMenuController.AddToModelPosRot(positionDelta, rotationDelta);
        }

        /// <summary>
        /// The scale change is a single float applied by the controller, not a per-axis vector.
        /// </summary>
        private void AddToModelScale(float scaleDelta)
        {
            if (modelContextMenuController == null)
            {
                Debug.LogError("[ModelTransformAdjustController][AddToModelScale] ModelContextMenuController is null");
                return;
            }
            modelContextMenuController.AddToModelScale(scaleDelta);
        }
    }
}
