// Joins 003_bin (speech and captions) to the start: its caption-hub setting points at the in-process hub stand-in on loopback,
// the speech token the hub issues after sign-in becomes the speech-to-speech translator's key, the hub's account store
// learns the signed-in user's token when they enter the room (the start stands for the sign-in service the hub checks
// tokens with), and the microphone stand-in records the WAV file that MICROPHONE_WAV names.
using System;
using System.Runtime.InteropServices;
using BRARIBEX.Speech;
using CommonComponent;
using UnityEngine.StandIn;
using VRMeeting;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Users;

namespace Host
{
    public static partial class Program
    {
        [DllImport("caption-ai-client")]
        private static extern int CAH_registerViveToken(string serverUrl, string uid, string token);

        static partial void JoinSpeech()
        {
            CaptionAIManagerWrapper.serverUrl = BackendUrl + "/caption-hub";
            CaptionAIManager.azureTokenListener = (token, region) =>
            {
                SpeechToSpeechTranslator.azureSubscriptionKey = token;
                SpeechToSpeechTranslator.azureServiceRegion = region;
            };
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(theEvent =>
            {
                UserProfile me = VRMeetingDataManager.instance.UsersData.Me.Profile;
                CAH_registerViveToken(CaptionAIManagerWrapper.serverUrl, me.Id, me.ViveportToken);
            });
            Player.MicrophoneWav = Environment.GetEnvironmentVariable("MICROPHONE_WAV");
        }
    }
}
