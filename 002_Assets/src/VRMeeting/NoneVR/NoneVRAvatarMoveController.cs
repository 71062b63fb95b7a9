using UnityEngine;

namespace VRMeeting.NoneVR
{
    /// <summary>The desktop viewer's avatar movement: how fast the view turns with the pointer, across and up.</summary>
    public class NoneVRAvatarMoveController : MonoBehaviour
    {
        [SerializeField] private float rotateSensitivityX = 2f;
        [SerializeField] private float rotateSensitivityY = 2f;

        public float RotateSensitivityX
        {
            get => rotateSensitivityX;
            set => rotateSensitivityX = value;
        }

        public float RotateSensitivityY
        {
            get => rotateSensitivityY;
            set => rotateSensitivityY = value;
        }
    }
}
