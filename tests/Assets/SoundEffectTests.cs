/*
 * Checks that bus events raised after sign-in produce sound in one of two ways. The app menu
 * button and the room-appearance change play on the shared sfx player, whose state is read back as
 * the text of a `show` command. A monitor-open event and a drawing-start event instead add an
 * AudioSource to the object they carry. xUnit builds a new instance for each fact, so the
 * constructor's sign-in runs before every test.
 */
using CommonComponent;
using Tests.FriendGraph;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Draw3D;
using Xunit;

namespace Tests.Assets
{
    /// <summary>MS25: the app's events play their sound effects once alice signed in to room 1001.</summary>
    public class SoundEffectTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {

        public SoundEffectTests(FriendGraphBackend backend) : base(backend)
        {
            Assert.True(SignIn("alice", "1001", "1234"));
        }

        [Fact]
        public void MS25_TheAppsEventsPlayTheirSounds()
        {
            Do("click VRSystem/CameraRig/RightController/AppMenuButton");
            Assert.StartsWith("VRMeetingSfxAudioPlayer [playing MenuOpen_Sound]", Do("show VRMeetingSfxAudioPlayer"));

            // an object's sound plays from the object, a stroke's while it is drawn
            GameObject monitor = new GameObject("Monitor");
            EventBus.TriggerEvent(new MonitorOpenStartEvent(monitor));
            AudioSource atMonitor = monitor.GetComponent<AudioSource>();
            // A spatialBlend of 1 is fully 3D in Unity, so the unfold sound is heard from the
            // monitor's position rather than flat.
            Assert.Equal(("MonitorUnfold_Sound", 1f), (atMonitor.clip.name, atMonitor.spatialBlend));
            GameObject stroke = new GameObject("Stroke");
            EventBus.TriggerEvent(new StartDrawingEvent(stroke));
            AudioSource atStroke = stroke.GetComponent<AudioSource>();
            // The stroke's sound must loop for as long as drawing goes on. Closing the draw menu
            // is what stops it.
            Assert.True(atStroke.isPlaying && atStroke.loop);
            EventBus.TriggerEvent(new CloseDrawMenuEvent());
            Assert.False(atStroke.isPlaying);

            EventBus.TriggerEvent(new ChangeRoomAppearanceEvent(ChangeRoomAppearanceEvent.ChangeDirection.toLight));
            Assert.StartsWith("VRMeetingSfxAudioPlayer [playing DarkToLight_Sound]", Do("show VRMeetingSfxAudioPlayer"));
        }
    }
}
