// Stand-in of the VRAvatar avatar package: the avatar controller's mesh culling and the full-body rendering marker; nothing is drawn.
using UnityEngine;

namespace VRAvatar
{
    public partial class VRAvatarController : MonoBehaviour
    {
        private bool isForceCullingAllMeshes;

        /// <summary>Hides (true) or shows again every renderer of the avatar.</summary>
        public bool IsForceCullingAllMeshes
        {
            get => isForceCullingAllMeshes;
            set
            {
                isForceCullingAllMeshes = value;
                foreach (Renderer meshRenderer in GetComponentsInChildren<Renderer>(true))
                {
                    meshRenderer.enabled = !value;
                }
            }
        }
    }

    /// <summary>On a camera: while enabled, avatars render their full bodies to it (the renderer is not here).</summary>
    public partial class VRAvatarRenderingFullBodyObject : MonoBehaviour
    {
    }
}
