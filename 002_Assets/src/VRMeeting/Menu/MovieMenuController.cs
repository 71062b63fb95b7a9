/*
 * Holds the movie model and the display view for subclasses. The completion handlers either store
 * the RTSP URL, or parse the HLS JSON, remember whether to pause for the monitor, and play the HLS
 * URL on the view.
 */
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of the movie viewer: plays the opened movie (HLS) on the display screen, or keeps its RTSP URL.
    /// </summary>
    public abstract class MovieMenuController : SubMenuController
    {
        protected MovieMenuModel movieMenuModel;
        protected PicMenuView displayScreenMenuView;
        protected bool waitingForMonitor;

        protected override void SetMenuView(MenuView view)
        {
            displayScreenMenuView = view as PicMenuView;
        }

        protected override void CreateMenuModel()
        {
            movieMenuModel = new MovieMenuModel();
        }

        protected virtual void OnMovieRtspComplete(string inStr)
        {
            Debug.Log("[MovieMenuController][OnMovieRtspComplete] " + inStr);
            movieMenuModel.CurrentRtspUrl = inStr;
        }

        protected virtual void OnMovieHlsComplete(string inStr)
        {
            movieMenuModel.CurrentMovieHlsData = JsonUtility.FromJson<MovieHlsData>(inStr);
            // The flag is copied when playback starts; a later change to PauseForMonitor does not
            // change waitingForMonitor.
            waitingForMonitor = movieMenuModel.PauseForMonitor;
            displayScreenMenuView.PlayVideo(movieMenuModel.CurrentMovieHlsData.GetHlsFullUrl());
        }
    }
}
