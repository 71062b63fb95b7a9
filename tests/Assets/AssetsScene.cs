using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using CommonComponent;
using ExitGames.Client.Photon;
using FriendGraph;
using Photon.Realtime;
using TMPro;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using Player = UnityEngine.StandIn.Player;
using Xunit;

namespace Tests.Assets
{
    /// <summary>
    /// The start's scene for 002_Assets tests: a cleared player and event bus, the scene built over the backend stand-in
    /// (when one is given), the log, the console's commands, and signing in through the login screen.
    /// </summary>
    public abstract class AssetsScene : IDisposable
    {
        protected readonly List<string> Logs = new List<string>();

        protected AssetsScene(FriendGraphBackend backend = null)
        {
            // The player and the event bus's static table are cleared before the scene is built.
            // Otherwise listeners from an earlier test would still receive this test's events, and
            // listeners the scene registers while building would be wiped.
            Player.Reset();
            ((IDictionary)typeof(EventBus).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            if (backend != null)
            {
                Host.Program.BackendUrl = backend.Url;
            }
            Host.Program.BuildScene();
            // The hook is added after building, so messages logged while building are not
            // recorded.
            Application.logMessageReceived += (message, stackTrace, type) => Logs.Add(message);
            Player.Step();
        }

        /// <summary>Runs typed commands as the console would; returns what they printed.</summary>
        protected static string Do(params string[] commands)
        {
            StringWriter writer = new StringWriter();
            foreach (string command in commands)
            {
                Player.Command(command, writer);
            }
            return writer.ToString();
        }

        /// <summary>The headset's head.</summary>
        protected static Transform Head
        {
            get { return VRSystem.instance.HmdManager.CameraHeadObj.transform; }
        }

        /// <summary>The events of a type raised from now on.</summary>
        protected static List<T> Record<T>()
        {
            List<T> raised = new List<T>();
            EventBus.StartListeningEvent<T>(raised.Add);
            return raised;
        }

        /// <summary>A WAV file of 16 kHz 16-bit mono PCM, for the microphone stand-in.</summary>
        protected static string WriteWav(byte[] pcm)
        {
            string path = Path.GetTempFileName();
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + pcm.Length);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(new byte[] { 16, 0, 0, 0, 1, 0, 1, 0 });
                writer.Write(16000);
                writer.Write(32000);
                writer.Write(new byte[] { 2, 0, 16, 0 });
                writer.Write("data".ToCharArray());
                writer.Write(pcm.Length);
                writer.Write(pcm);
            }
            return path;
        }

        /// <summary>A second of a tone (16 kHz 16-bit PCM), for a microphone that hears the user speak.</summary>
        protected static byte[] Tone()
        {
            // 32000 bytes hold 16000 two-byte samples, one second at 16 kHz. A step of 0.1 rad per
            // sample gives about 255 Hz, at an amplitude of 8000 out of 32767.
            byte[] tone = new byte[32000];
            for (int i = 0; i < tone.Length / 2; i++)
            {
                // BitConverter writes in the machine's byte order, while WAV samples are
                // little-endian.
                BitConverter.GetBytes((short)(Math.Sin(i * 0.1) * 8000)).CopyTo(tone, i * 2);
            }
            return tone;
        }

        /// <summary>Whether a line of the log holds the text.</summary>
        protected bool Logged(string text)
        {
            return Logs.Exists(line => line.Contains(text));
        }

        protected static T Find<T>(string path) where T : Component
        {
            // The path must exist; a missing one leaves nothing to call GetComponent on.
            return Player.FindPath(path).GetComponent<T>();
        }

        protected static string Text(string path)
        {
            return Find<TMP_Text>(path).text;
        }

        protected static bool IsActive(string path)
        {
            Transform t = Player.FindPath(path);
            // This is false both for a missing path and for an object hidden by itself or by any
            // parent.
            return t != null && t.gameObject.activeInHierarchy;
        }

        /// <summary>Posts JSON to a route of the backend's web service; returns the answer's body.</summary>
        protected static string Post(string route, string json)
        {
            using (HttpClient http = new HttpClient())
            {
                // .Result blocks the test thread until the backend answers.
                HttpResponseMessage response = http.PostAsync(Host.Program.BackendUrl + "/webservice/" + route, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>Types the user, room ID and password into the login screen and presses Login; true once signed in.</summary>
        protected static bool SignIn(string user, string room, string password)
        {
            Do("type LoginMenu/UserName " + user, "type LoginMenu/RoomId " + room, "type LoginMenu/Password " + password, "click LoginMenu/Login");
            // Sign-in counts as done only when the login menu has closed; a Login button shown
            // again means it is still open.
            Assert.True(Player.RunUntil(() => IsActive("LoginMenu/Login") || !IsActive("LoginMenu"), 10f), "no answer to the sign-in");
            return !IsActive("LoginMenu");
        }

        /// <summary>Another member of the room beside the signed-in user: a Photon client of its own, keeping the messages it gets.</summary>
        protected static LoadBalancingClient Member(string userId, List<EventData> got, string room = "1001", string nickName = null)
        {
            LoadBalancingClient member = new LoadBalancingClient { UserId = userId, NickName = nickName };
            // The handler is attached before joining so that no event from the room is missed.
            member.EventReceived += got.Add;
            member.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = room });
            return member;
        }

        /// <summary>Runs frames, serving the member's client, until the condition holds (10 s of game time at most).</summary>
        protected static void Until(Func<bool> condition, LoadBalancingClient member)
        {
            Assert.True(Player.RunUntil(() =>
            {
                // A Photon client sends and dispatches only when Service is called, so it is
                // served on every frame of the wait.
                member.Service();
                return condition();
            }, 10f), "timed out");
        }

        public virtual void Dispose()
        {
            // The microphone WAV is a temporary file, so it is deleted and cleared.
            if (Player.MicrophoneWav != null)
            {
                File.Delete(Player.MicrophoneWav);
                Player.MicrophoneWav = null;
            }
            // The signed-in account's session is destroyed before the reset; with no one signed
            // in, there is nothing to destroy.
            string account = SocialManager.instance != null ? SocialManager.instance.GetLoggedAccountId() : null;
            if (!string.IsNullOrEmpty(account))
            {
                Singleton<FriendGraphManager>.Instance.DestorySession(account);
            }
            Player.Reset();
        }
    }
}
