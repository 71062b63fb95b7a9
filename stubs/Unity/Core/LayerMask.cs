// Stand-in for UnityEngine.LayerMask: the project's layer names and their masks.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        /// <summary>
        /// Layer names are fixed here, unlike Unity, which reads them from the project's Tags and
        /// Layers settings.
        /// </summary>
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Teleport", "UIExcludeFromScreenCapture", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        private int m_Mask;


        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
