/*
 * Moves, turns and zooms the camera on the same GameObject from held keyboard keys; this suits a
 * free-flying debug view. Update runs once per frame and works in a fixed order. First, the slow
 * and speed keys step the shared movement and rotation sensitivities within their serialized
 * bounds. Next, held keys translate the transform along its own axes. Then yaw and pitch are
 * applied. Last, the field of view is changed. Because nothing is scaled by Time.deltaTime, speeds
 * are per frame.
 */
using UnityEngine;

namespace VRMeeting.DebugFunctions
{
	[RequireComponent(typeof(Camera))]
	public class CameraController : MonoBehaviour
	{
		[SerializeField]
		private KeyCode forwardKey = KeyCode.UpArrow;
		[SerializeField]
		private KeyCode backwardKey = KeyCode.DownArrow;
		[SerializeField]
		private KeyCode leftKey = KeyCode.LeftArrow;
		[SerializeField]
		private KeyCode rightKey = KeyCode.RightArrow;
		[SerializeField]
		private KeyCode upKey = KeyCode.E;
		[SerializeField]
		private KeyCode downKey = KeyCode.Q;
		[SerializeField]
		private KeyCode leftRotatingKey = KeyCode.A;
		[SerializeField]
		private KeyCode rightRotatingKey = KeyCode.D;
		[SerializeField]
		private KeyCode upRotatingKey = KeyCode.W;
		[SerializeField]
		private KeyCode downRotatingKey = KeyCode.S;
		[SerializeField]
		private KeyCode increaseFOVKey = KeyCode.Equals;		
		[SerializeField]
		private KeyCode decreaseFOVKey = KeyCode.Minus;
		[SerializeField]
		private KeyCode slowKey = KeyCode.Alpha1;
		[SerializeField]
		private KeyCode speedKey = KeyCode.Alpha2;
		/// <summary>
		/// Upper bound that the speed key can raise movementSensitivity to.
		/// </summary>
		[SerializeField]
		private float normalMovementSensitivity = 1f;
		/// <summary>
		/// Lower bound that the slow key can drop movementSensitivity to.
		/// </summary>
		[SerializeField]
		private float slowMovementSensitivity = 0.001f;
		[SerializeField]
		private Vector2 normalRotationSensitivity = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 slowRotationSensitivity = new Vector2(0.01f, 0.01f);

		/// <summary>
		/// Amount that one press of the slow or speed key changes movementSensitivity by. Starting
		/// at 0.02, ten slow presses reach 0.0, which is clamped up to 0.001.
		/// </summary>
		private float movementStep = 0.002f;
		/// <summary>
		/// Amount that one press changes each rotation axis by. Starting at 0.5, one slow press
		/// gives 0.45, and ten presses give 0.0, which is clamped to 0.01.
		/// </summary>
		private float rotationStep = 0.05f;
		/// <summary>
		/// World units moved per frame while a movement key is held. This is not serialized, so it
		/// always starts at 0.02.
		/// </summary>
		private float movementSensitivity = 0.02f;
		private Vector2 rotationSensitivity = new Vector2(0.5f, 0.5f);
		private float fOVSensitivity = 0.2f;
		/// <summary>
		/// These hold only -1, 0 or +1 per frame and are multiplied by rotationSensitivity to give
		/// degrees per frame.
		/// </summary>
		private float xAxisRotation;
		private float yAxisRotation;

		private Camera targetCamera;

		private void Awake()
		{
			// The cached Camera is used only for field-of-view changes; RequireComponent makes
			// sure one exists.
			targetCamera = GetComponent<Camera>();
		}

		private void Update()
		{
			if (Input.GetKeyDown(slowKey))
			{
				// Adjust movement sensitivity
				movementSensitivity -= movementStep;
				movementSensitivity = Mathf.Max(slowMovementSensitivity, movementSensitivity);
				// Adjust rotation sensitivity
				rotationSensitivity -= new Vector2(rotationStep, rotationStep);
				rotationSensitivity.x = Mathf.Max(slowRotationSensitivity.x, rotationSensitivity.x);
				rotationSensitivity.y = Mathf.Max(slowRotationSensitivity.y, rotationSensitivity.y);
			}
			if (Input.GetKeyDown(speedKey))
			{
				// Adjust movement sensitivity
				movementSensitivity += movementStep;
				movementSensitivity = Mathf.Min(normalMovementSensitivity, movementSensitivity);
				// Adjust rotation sensitivity
				rotationSensitivity += new Vector2(rotationStep, rotationStep);
				rotationSensitivity.x = Mathf.Min(normalRotationSensitivity.x, rotationSensitivity.x);
				rotationSensitivity.y = Mathf.Min(normalRotationSensitivity.y, rotationSensitivity.y);
			}

			// Movement
			if (Input.GetKey(forwardKey))
			{
				// Opposite keys held together cancel out, because both translations are applied in
				// the same frame.
				transform.position = transform.position + transform.forward * movementSensitivity;
			}
			if (Input.GetKey(backwardKey))
			{
				transform.position = transform.position - transform.forward * movementSensitivity;
			}
			if (Input.GetKey(upKey))
			{
				transform.position = transform.position + transform.up * movementSensitivity;
			}
			if (Input.GetKey(downKey))
			{
				transform.position = transform.position - transform.up * movementSensitivity;
			}
			if (Input.GetKey(rightKey))
			{
				transform.position = transform.position + transform.right * movementSensitivity;
			}
			if (Input.GetKey(leftKey))
			{
				transform.position = transform.position - transform.right * movementSensitivity;
			}
			
			// Rotation
			if (Input.GetKey(rightRotatingKey))
			{
				yAxisRotation = -1;
			}
			else if (Input.GetKey(leftRotatingKey))
			{
				yAxisRotation = 1;
			}
			else
			{
				yAxisRotation = 0;
			}
			if (Input.GetKey(upRotatingKey))
			{
				xAxisRotation = 1;
			}
			else if (Input.GetKey(downRotatingKey))
			{
				xAxisRotation = -1;
			}
			else
			{
				xAxisRotation = 0;
			}
			// Up gives x = 1, so pitch decreases, which in Unity tilts the view up. Right gives y
			// = -1, so yaw increases, which turns right. Roll is forced to 0 every frame.
			var x = transform.localEulerAngles.x - xAxisRotation * rotationSensitivity.x;
			var y = transform.localEulerAngles.y - yAxisRotation * rotationSensitivity.y;
			transform.localEulerAngles = new Vector3(x, y, 0);

			// Field of view
			if (Input.GetKey(increaseFOVKey))
			{
				// The field of view changes by 0.2 degrees per frame, and no bound is applied
				// here.
				targetCamera.fieldOfView += fOVSensitivity;
			}
			if (Input.GetKey(decreaseFOVKey))
			{
				targetCamera.fieldOfView -= fOVSensitivity;
			}
		}
	}
}
