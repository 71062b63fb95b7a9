using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace JalveVik
{
    /// <summary>
    /// Keeps the app's movie textures, one per kind, each on its own object under the manager (made when first asked for).
    /// </summary>
    public class MovieTextureManager : ManagerComponent<MovieTextureManager>
    {
        private readonly Dictionary<MovieTextureDefRestricted, MovieTexture> movieTextures = new Dictionary<MovieTextureDefRestricted, MovieTexture>();

        public MovieTexture Get(MovieTextureDefRestricted def)
        {
            MovieTexture movieTexture;
            if (!movieTextures.TryGetValue(def, out movieTexture) || null == movieTexture)
            {
                GameObject movieObj = new GameObject(def.ToString());
                movieObj.transform.SetParent(transform, false);
                movieTexture = movieObj.AddComponent<MovieTexture>();
                movieTexture.Init(IMediaPlayer.StreamProtocol.HLS);
                movieTextures[def] = movieTexture;
            }
            return movieTexture;
        }
    }
}
