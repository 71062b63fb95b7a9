using UnityEngine;

namespace Draw3D
{
    /// <summary>The 3D drawing device of the personal space: its strokes are LineRenderers under it.</summary>
    public class NORVATECDraw3DDevice : MonoBehaviour
    {
    }
}
