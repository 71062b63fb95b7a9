// Stand-in of UnityEngine.Camera, Screen and Graphics: a viewpoint with a field of view and a fixed screen size; nothing is drawn.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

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
    }

    public static partial class Graphics
    {
        /// <summary>Scales the source's RGBA32 pixels (nearest pixel) into the render texture; other formats leave it blank.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            byte[] pixels = (source as Texture2D)?.RGBA32Pixels;
            if (pixels == null)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    System.Array.Copy(pixels, (y * source.height / dest.height * source.width + x * source.width / dest.width) * 4, dest.m_Pixels, (y * dest.width + x) * 4, 4);
                }
            }
        }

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
