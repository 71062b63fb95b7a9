using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>The viewer's canvas of the room it is online in: the camera that views the room into a texture of the quality's size.</summary>
    public class OnlineRoomStateCanvasController : MonoBehaviour
    {
        [SerializeField] private Camera viewCamera;

        public Camera ViewCamera => viewCamera;

        public void UpdateTextureParamByQuality(VisualQuality quality)
        {
            int height = quality == VisualQuality.High ? 1080 : quality == VisualQuality.Mid ? 720 : 540;
            viewCamera.targetTexture = new RenderTexture(height * 16 / 9, height, 24);
        }
    }
}
