using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>The speakers' avatar icons beside their captions, kept per user while in a room (blank art).</summary>
    public static class CaptionTextureUtils
    {
        private static readonly Dictionary<string, Texture2D> cachedAvatarIcons = new Dictionary<string, Texture2D>();

        public static Texture2D GetAvatarIcon(string uid)
        {
            if (!cachedAvatarIcons.TryGetValue(uid, out Texture2D icon))
            {
                cachedAvatarIcons[uid] = icon = new Texture2D(64, 64) { name = uid };
            }
            return icon;
        }

        public static void ClearCachedAvatarIcons()
        {
            cachedAvatarIcons.Clear();
        }
    }
}
