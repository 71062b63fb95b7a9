/*
 * Requests HLS or RTSP playback of a file from the web service, sending the file path, its folder
 * and the current room's token. The caller's callback receives the reply string, and failures are
 * only logged.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The movie a viewer plays: its file and, once opened, its HLS data or RTSP URL.
    /// </summary>
    public class MovieMenuModel
    {
        public string Filename { get; set; }

        public string UnderFolder { get; set; }

        public bool PauseForMonitor { get; set; }

        public MovieHlsData CurrentMovieHlsData { get; set; }

        public string CurrentRtspUrl { get; set; }

        public void OpenMovieFileHls(string filename, string underFolder, CallbackDefs.StringDelegate cb)
        {
            new VrMeetingWebServiceHelper().OpenMovieHlsRequest(FileInput(filename, underFolder), cb, err => Debug.LogError("[MovieMenuModel][OpenMovieFileHls] " + err));
        }

        public void OpenMovieFileRtsp(string filename, string underFolder, CallbackDefs.StringDelegate cb)
        {
            new VrMeetingWebServiceHelper().OpenMovieRtspRequest(FileInput(filename, underFolder), cb, err => Debug.LogError("[MovieMenuModel][OpenMovieFileRtsp] " + err));
        }

        private static FileAndTokenData FileInput(string filename, string underFolder)
        {
            // The token is read at request time from the current room data, so a request made
            // after a portal switch uses the new room's token.
            return new FileAndTokenData { filepath = filename, underFolder = underFolder, token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token };
        }
    }
}
