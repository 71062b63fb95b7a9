/*
 * Extends the picture viewer with movie controls: a replay button built from the shared content
 * button template, a thumbnail that its show and hide methods toggle, and seek and stop calls on
 * the big-screen movie texture taken from MovieTextureManager. Replay and stop both act on that
 * single big-screen texture, not on one owned by this view.
 */
using CommonComponent;
using JalveVik;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The Genie tablet's movie viewer: the picture viewer's share and back buttons and mirrored cursors, the movie's
    /// thumbnail until it plays, and a button that replays it.
    /// </summary>
    public class GenieMovieMenuView : GeniePicMenuView
    {
        [SerializeField] private GameObject thumbnail = null;
        [SerializeField] private Transform replayRoot = null;
        [SerializeField] private Mesh replayBtnMesh;

        private VRMeetingButtonController replayButtonController;
        private VRMeetingButton replayButton;

        public void CreateReplayBtn(UnityAction replayEvent, UnityAction replayInactiveEvent)
        {
            // Builds the button under replayRoot with the replay hint key. It bounces back when
            // the hand leaves, and its controller and button are kept in this view's fields.
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, replayEvent, replayRoot, replayBtnMesh,
                BtnBounceType.HandExit, "STRING_BtnHint_Replay", out replayButtonController, out replayButton);
        }

        public void ShowThumbnail()
        {
            thumbnail.SetActive(true);
        }

        public void HideThumbnail()
        {
            thumbnail.SetActive(false);
        }

        public void ReplayMovieHls()
        {
            // Seeks the big-screen movie texture to zero seconds, so replay restarts the movie
            // from the beginning.
            ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen).Seek(0f);
        }

        public void StopMovieHls()
        {
            MovieTexture movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            // Stops playback first, then detaches the texture from this viewer's display object.
            movieTexture.Stop();
            movieTexture.RemoveVideoTexture(GetDisplayGameObj());
        }
    }
}
