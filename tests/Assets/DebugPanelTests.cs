/*
 * Drives the desktop viewer's debug panel with the scene's console commands and checks that each
 * button changes what it acts on: voice chat echo cancelling, audio routing, the microphone, the
 * release-note page, log upload and saved personal data. The class fixture shares one backend
 * among the tests, and the constructor signs in before each one. The second test sets the VR flag
 * by reflection and checks that the panel hides itself when it is enabled again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonComponent;
using Tests.FriendGraph;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR.UICanvas;
using Xunit;
using Player = UnityEngine.StandIn.Player;

namespace Tests.Assets
{
    /// <summary>MS16: the desktop viewer's debug panel once alice signed in to room 1001, unlocked by the mouse held in the corner.</summary>
    public class DebugPanelTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private const string Panel = "Canvas/VRMeeting2DMenu/CommonDebugInfo2D";
        private const string Root = Panel + "/View/Root/";

        public DebugPanelTests(FriendGraphBackend backend) : base(backend)
        {
            // The constructor fails if sign-in does not succeed, so every test starts in room
            // 1001.
            Assert.True(SignIn("alice", "1001", "1234"));
        }

        [Fact]
        public void MS16_TheGestureUnlocksThePanelWhoseButtonsWork()
        {
            // Neither the 1.5 hold at point (50, 50) nor the 3 hold at (150, 50) unlocks the
            // panel; the 2.5 hold at (50, 50) does.
            Do("mouse 50 50 1.5", "mouse 150 50 3");
            Assert.False(IsActive(Root + "Info"));
            Do("mouse 50 50 2.5");
            Assert.True(IsActive(Root + "Info"));

            Do("click " + Root + "AEC");
            Assert.False(VRMeetingVoiceChatManager.instance.IsAECEnabled());
            Assert.Contains("AEC: off", Text(Root + "Info"));

            Do("click " + Root + "Sound2D", "click " + Root + "Sfx");
            // Single fails unless exactly one source carries the teleport clip, and that source's
            // mixer group shows where Sound2D routed it.
            AudioSource test = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "Event_TeleportFast_Sound");
            Assert.Equal("Sound2D", test.outputAudioMixerGroup.name);
            // The reply to the show command starts with the player's state, here playing the
            // completion sound.
            Assert.StartsWith("VRMeetingSfxAudioPlayer [playing Completion_Sound]", Do("show VRMeetingSfxAudioPlayer"));

            Do("click " + Root + "FirstMic");
            Assert.Equal(IVoiceChat.MicrophoneType.Custom, VRMeetingVoiceChatManager.instance.GetMicrophoneType());

            List<ViewerModeCommonWebActiveEvent> pages = Record<ViewerModeCommonWebActiveEvent>();
            Do("click " + Root + "ReleaseNote");
            Assert.EndsWith("/meeting-app-" + Application.version + "/", Assert.Single(pages).url);

            Do("click " + Root + "SendLog");
            // The button's label turns into the returned ticket number, and RunUntil waits up to 5
            // s for a number above 1000.
            Assert.True(Player.RunUntil(() => int.TryParse(Text(Root + "SendLog/Label"), out int ticket) && ticket > 1000, 5f));

            // The flag is set to true first so that the reset's clearing of it can be seen after
            // the quit.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation = true;
            Do("click " + Root + "ResetPersonalInfo");
            Assert.True(Player.RunUntil(() => Application.HasQuit, 5f));
            Assert.False(VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation);
        }

        [Fact]
        public void ThePanelTurnsItselfOffInVRMode()
        {
            // isNonVRMode is private, so reflection sets it to false to put the system in VR mode.
            typeof(VRSystem).GetField("isNonVRMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(VRSystem.instance, false);
            GameObject panel = Player.FindPath(Panel).gameObject;
            // Turning the panel off and on runs its enable handling again with the VR flag set,
            // and activeSelf false shows that the panel deactivated itself.
            panel.SetActive(false);
            panel.SetActive(true);
            Assert.False(panel.activeSelf);
        }
    }
}
