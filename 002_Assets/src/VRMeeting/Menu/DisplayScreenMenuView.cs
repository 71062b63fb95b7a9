using JalveVik;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The view of a menu that shows content on a display screen: an image (a page, a picture) or a video.
    /// </summary>
    public class DisplayScreenMenuView : MenuView
    {
        [SerializeField]
        protected Renderer displayScreen;

        private Texture2D texture;

        public bool SetupWithScaleViewer { get; set; }

        /// <summary>
        /// The previous texture is destroyed before it is replaced; otherwise each call would leave
        /// an unused texture in memory. The 2x2 size is only a starting size, because LoadImage
        /// resizes the texture to the decoded image.
        /// </summary>
        public void SetDisplayTexture(byte[] data)
        {
            if (texture != null)
            {
                Object.Destroy(texture);
            }
            texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            displayScreen.material.mainTexture = texture;
        }

        public Texture GetTexture()
        {
            return texture;
        }

        public GameObject GetDisplayGameObj()
        {
            return displayScreen.gameObject;
        }

        public void SetScreenScale(Vector3 scale)
        {
            displayScreen.transform.localScale = scale;
        }

        /// <summary>Plays a video (HLS) on the screen through the big screen's movie texture.</summary>
        public void PlayVideo(string url)
        {
            // The big screen movie texture is shared, so playing here changes that texture's URL
            // for every screen that uses it.
            MovieTexture movieTexture = CommonComponent.ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            movieTexture.SetVideoUrl(url);
            movieTexture.Play();
            movieTexture.SetTextureToVideoTexture(GetDisplayGameObj());
        }
    }
}
