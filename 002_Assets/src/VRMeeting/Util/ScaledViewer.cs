/*
 * Keeps one static instance, set in Awake. Camera position and scale live in camStatus, starting
 * at (0, 0, 1). GetCameraStatus returns a copy, so changing it does not move the viewer.
 * ResetMoveCam restores the start values.
 */
using UnityEngine;

namespace VRMeeting.Util
{
    /// <summary>
    /// The camera that views the shared screen's content: where it looks (position, scale), how the content fits, and
    /// the bound of the content in view.
    /// </summary>
    public class ScaledViewer : MonoBehaviour
    {
        /// <summary>
        /// The last viewer to run Awake wins.
        /// </summary>
        public static ScaledViewer instance;

        public enum FitMode
        {
            FitFree,
            FitWidth
        }

        public class CamStatus
        {
            public float PositionX { get; set; }
            public float PositionY { get; set; }
            public float Scale { get; set; }

            public CamStatus(float positionX, float positionY, float scale)
            {
                PositionX = positionX;
                PositionY = positionY;
                Scale = scale;
            }

            public override string ToString()
            {
                // The start status prints as "(0, 0, 1)".
                return "(" + PositionX + ", " + PositionY + ", " + Scale + ")";
            }
        }

        public struct ViewerBound
        {
            public Vector2 topLeft;
        }

        [SerializeField]
        private FitMode fitMode = FitMode.FitFree;

        private CamStatus camStatus = new CamStatus(0.0f, 0.0f, 1.0f);

        public ViewerBound CurrentViewerBound { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Clears the instance only if it still points here, so destroying an older viewer
            // leaves a newer one registered.
            if (instance == this)
            {
                instance = null;
            }
        }

        public CamStatus GetCameraStatus()
        {
            return new CamStatus(camStatus.PositionX, camStatus.PositionY, camStatus.Scale);
        }

        public FitMode GetFitMode()
        {
            return fitMode;
        }

        public void ResetMoveCam()
        {
            camStatus = new CamStatus(0.0f, 0.0f, 1.0f);
        }

        public void UpdateMinMaps()
        {
            // Only logs the current camera status.
            Debug.Log("[ScaledViewer][UpdateMinMaps] " + camStatus);
        }
    }
}
