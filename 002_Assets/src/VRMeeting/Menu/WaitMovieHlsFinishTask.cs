/*
 * A game task that subscribes to the big screen movie texture's end event in Start. When the video
 * ends, it raises MovieHlsFinishEvent and reports itself complete.
 */
using System;
using CommonComponent;
using JalveVik;
using UnityEngine;
using VRMeeting.Events.RoomControl;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Waits until the movie that plays on the big screen's movie texture ends, then raises MovieHlsFinishEvent.
    /// </summary>
    public class WaitMovieHlsFinishTask : GameTask
    {
        private MovieTexture movieTexture;

        private void Start()
        {
            movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            movieTexture.OnVideoEnded += OnVideoEnded;
        }

        private void OnDestroy()
        {
            // The object can be destroyed before Start has run, which leaves this field null.
            if (null != movieTexture)
            {
                movieTexture.OnVideoEnded -= OnVideoEnded;
            }
        }

        private void OnVideoEnded(object sender, EventArgs e)
        {
            Debug.Log("[WaitMovieHlsFinishTask][OnVideoEnded]");
            EventBus.TriggerEvent(new MovieHlsFinishEvent());
            // MovieHlsFinishEvent is raised before the task reports completion.
            InformTaskComplete();
        }
    }
}
