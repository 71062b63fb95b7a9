using System.Collections;
using System.Reflection;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRMeeting.NoneVR.UICanvas;
using Xunit;

namespace Tests.Assets
{
    /// <summary>AB19: the desktop viewer's control bar in a room, opened and pressed as from the console.</summary>
    public class ViewerControlBarTests
    {
        private const string Bar = "Canvas/ViewerInRoomControlBar/Bar/";

        public ViewerControlBarTests()
        {
            Player.Reset();
            ((IDictionary)typeof(EventBus).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Host.Program.BuildScene();
            Player.Step();
        }

        private static T Find<T>(string path) where T : Component => Player.FindPath(path).GetComponent<T>();

        private static bool Active(string path) => Player.FindPath(path).gameObject.activeInHierarchy;

        [Fact]
        public void AB19_ControlBarMutesTogglesPanelsAndSlides()
        {
            Player.Command("click Canvas/Launcher/ViewerControlBar", System.IO.TextWriter.Null);
            Assert.Equal(("Unmute", "Leave space", "1"), (Find<TMP_Text>(Bar + "Mute/Label").text, Find<TMP_Text>(Bar + "Quit/Label").text, Find<TMP_Text>(Bar + "InRoomUsers/Count").text));
            Texture2D defaultIcon = Resources.Load<Texture2D>("UI/ViewerInRoomControlBar/DefaultAvatar");
            Assert.Same(defaultIcon, Find<Image>(Bar + "SelfProfile/Avatar").material.mainTexture);

            Player.Command("click " + Bar + "Mute", System.IO.TextWriter.Null);
            Assert.Equal("Mute", Find<TMP_Text>(Bar + "Mute/Label").text);
            Assert.Same(Resources.Load<Sprite>("UI/ViewerInRoomControlBar/MicMute"), Find<Image>(Bar + "Mute/Icon").sprite);
            Assert.True(Active(Bar + "Mute/RedDot"));
            Player.Command("click " + Bar + "Mute", System.IO.TextWriter.Null);
            Assert.Equal(("Unmute", false), (Find<TMP_Text>(Bar + "Mute/Label").text, Active(Bar + "Mute/RedDot")));

            Player.Command("click " + Bar + "Tools", System.IO.TextWriter.Null);
            Assert.True(Active("Canvas/ViewerInRoomControlBar/ToolsPanel"));
            Player.Command("click " + Bar + "AddressBook", System.IO.TextWriter.Null);
            Assert.True(Player.FindPath("AddressBookPanel(Clone)").gameObject.activeSelf);
            Player.Command("click " + Bar + "AddressBook", System.IO.TextWriter.Null);
            Assert.False(Player.FindPath("AddressBookPanel(Clone)").gameObject.activeSelf);

            ViewerInRoomControlBarView view = Find<ViewerInRoomControlBarView>("Canvas/ViewerInRoomControlBar/Bar");
            RectTransform bar = Find<RectTransform>("Canvas/ViewerInRoomControlBar/Bar");
            view.HideIcon();
            Player.Run(2.1f);
            Assert.Equal(-100f, bar.anchoredPosition.y);
            view.ShowIcon();
            Player.Run(2.1f);
            Assert.Equal(0f, bar.anchoredPosition.y);

            view.SetSelfSpeakingBackgroundVisible(true);
            Material wave = Find<RawImage>(Bar + "SelfProfile/SpeakingWave").material;
            Player.Run(0.6f);
            Assert.True(Active(Bar + "SelfProfile/SpeakingWave"));
            Assert.Equal(1f, wave.GetFloat("_AlphaScale"));
        }
    }
}
