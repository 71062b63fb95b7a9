// Stand-in of UnityEngine.Camera, Screen and Graphics: a viewpoint with a field of view and a fixed screen size; nothing is drawn.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>Where Render writes; null for the screen.</summary>
        public RenderTexture targetTexture { get; set; }

        public float aspect => targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;

        /// <summary>Nothing is drawn: the target texture is cleared to blank pixels.</summary>
        public void Render()
        {
            targetTexture?.Clear();
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public static partial class Screen
    {
        public static int width => 1920;

        public static int height => 1080;

        /// <summary>Kept as set: no display dims here.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed partial class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static partial class Graphics
    {
        /// <summary>Nothing is drawn; the call only checks its arguments.</summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            if (mesh == null)
            {
                throw new System.ArgumentNullException(nameof(mesh));
            }
        }
    }
}
