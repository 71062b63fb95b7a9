/*
 * Exercises the desktop viewer's control bar by clicking paths under the Bar constant and by
 * calling its view directly, checking labels, sprites, active states and the bar's anchored
 * position. The first test never signs in, and covers mute, the tools and address-book toggles,
 * the slide animation and the speaking wave. The second feeds a tone as microphone input and signs
 * in, then follows the bar to the profile and out of the room.
 */
using Photon.Pun;
using Tests.FriendGraph;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.SessionState;
using Xunit;

namespace Tests.Assets
{
    /// <summary>AB19: the desktop viewer's control bar in a room, opened and pressed as from the console.</summary>
    public class ViewerControlBarTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// The trailing slash lets child names be appended directly. Paths to the Bar object itself
        /// are written out in full without it.
        /// </summary>
        private const string Bar = "Canvas/ViewerInRoomControlBar/Bar/";

        public ViewerControlBarTests(FriendGraphBackend backend) : base(backend)
        {
        }

        [Fact]
        public void AB19_ControlBarMutesTogglesPanelsAndSlides()
        {
            Do("click Canvas/Launcher/ViewerControlBar");
            // On opening, the bar shows one user in the room.
            Assert.Equal(("Unmute", "Leave space", "1"), (Find<TMP_Text>(Bar + "Mute/Label").text, Find<TMP_Text>(Bar + "Quit/Label").text, Find<TMP_Text>(Bar + "InRoomUsers/Count").text));
            Texture2D defaultIcon = Resources.Load<Texture2D>("UI/ViewerInRoomControlBar/DefaultAvatar");
            // With no user picture, the self-profile image's material uses the DefaultAvatar
            // texture from Resources.
            Assert.Same(defaultIcon, Find<Image>(Bar + "SelfProfile/Avatar").material.mainTexture);

            Do("click " + Bar + "Mute");
            Assert.Equal("Mute", Find<TMP_Text>(Bar + "Mute/Label").text);
            Assert.Same(Resources.Load<Sprite>("UI/ViewerInRoomControlBar/MicMute"), Find<Image>(Bar + "Mute/Icon").sprite);
            // After the first press the label reads Mute, the icon is MicMute and the red dot
            // shows. A second press restores Unmute and hides the dot.
            Assert.True(IsActive(Bar + "Mute/RedDot"));
            Do("click " + Bar + "Mute");
            Assert.Equal(("Unmute", false), (Find<TMP_Text>(Bar + "Mute/Label").text, IsActive(Bar + "Mute/RedDot")));

            Do("click " + Bar + "Tools");
            Assert.True(IsActive("Canvas/ViewerInRoomControlBar/ToolsPanel"));
            Do("click " + Bar + "AddressBook");
            // The address book is toggled active rather than destroyed, so the second click finds
            // the same object inactive.
            Assert.True(Player.FindPath("AddressBook(Clone)").gameObject.activeSelf);
            Do("click " + Bar + "AddressBook");
            Assert.False(Player.FindPath("AddressBook(Clone)").gameObject.activeSelf);

            ViewerInRoomControlBarView view = Find<ViewerInRoomControlBarView>("Canvas/ViewerInRoomControlBar/Bar");
            RectTransform bar = Find<RectTransform>("Canvas/ViewerInRoomControlBar/Bar");
            view.HideIcon();
            // 2.1 seconds lets the slide finish: hidden, the bar sits at y = -100; shown, at y =
            // 0.
            Player.Run(2.1f);
            Assert.Equal(-100f, bar.anchoredPosition.y);
            view.ShowIcon();
            Player.Run(2.1f);
            Assert.Equal(0f, bar.anchoredPosition.y);

            view.SetSelfSpeakingBackgroundVisible(true);
            Material wave = Find<RawImage>(Bar + "SelfProfile/SpeakingWave").material;
            // After 0.6 seconds the wave is active and its shader's _AlphaScale has reached 1.
            Player.Run(0.6f);
            Assert.True(IsActive(Bar + "SelfProfile/SpeakingWave"));
            Assert.Equal(1f, wave.GetFloat("_AlphaScale"));
        }

        [Fact]
        public void AB19_TheBarShowsTheUserSpeakingOpensTheProfileAndLeavesTheRoomForTheLoginScreen()
        {
            // The tone is the microphone's input, so the speaking wave must appear from detected
            // voice rather than from a direct view call.
            Player.MicrophoneWav = WriteWav(Tone());
            Assert.True(SignIn("alice", "1001", "1234"));
            Do("click Canvas/Launcher/ViewerControlBar");
            Assert.True(Player.RunUntil(() => IsActive(Bar + "SelfProfile/SpeakingWave"), 5f));
            Do("click " + Bar + "Tools", "click Canvas/ViewerInRoomControlBar/ToolsPanel/LiveCaption");
            // Pressing LiveCaption swaps the button's normal trigger to Pressed, which is how its
            // on state is checked.
            Assert.Equal("Pressed", Find<Button>("Canvas/ViewerInRoomControlBar/ToolsPanel/LiveCaption").animationTriggers.normalTrigger);

            Do("click " + Bar + "SelfProfile");
            Assert.True(Player.RunUntil(() => IsActive("UserProfilePanel(Clone)/Profile"), 5f));
            Do("click " + Bar + "SelfProfile");
            Player.Step();
            Assert.Null(Player.FindPath("UserProfilePanel(Clone)"));

            Do("click " + Bar + "Quit");
            // One Step after Quit is enough to reach the login screen, with the room, the bar and
            // the main menu device all gone.
            Player.Step();
            Assert.True(IsActive("LoginMenu/Login"));
            Assert.False(PhotonNetwork.InRoom || IsActive("Canvas/ViewerInRoomControlBar") || IsActive("MainMenuDevice"));
            Assert.Equal((int)States.SPACE_CHOOSING, VRMeetingStateManager.instance.GetCurStateId());
            // Signing in again to another room with its own password must work after leaving.
            Assert.True(SignIn("alice", "2002", "abcd"));
            Assert.True(IsActive("SampleCustomScene") && PhotonNetwork.InRoom);
        }
    }
}
