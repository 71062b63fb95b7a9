/*
 * Checks that notes, muted notes, read counts and socket errors reach delegates registered on the
 * manager, and that the dummy backend fills its data and runs its simulations. Each test gets a
 * fresh scene from the base constructor over the class's shared backend. It opens sessions through
 * Open so they are destroyed afterwards. Calls are driven with Wait or Player.RunUntil, which run
 * frames until a callback arrives or a condition holds. NotesListener only records what it is
 * handed, and the assertions then read its lists.
 */
using System.Collections.Generic;
using System.Linq;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.FriendGraph
{
    /// <summary>FG10 notifications over the session sockets, FG11 the sample's dummy backend.</summary>
    public class NotificationTests : FriendGraphScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the base constructor resets the player and
        /// builds a new scene each time, while the backend fixture is shared by the whole class.
        /// </summary>
        public NotificationTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>
        /// Records note, muted-note and read-count notifications and SDK errors in public lists.
        /// Chat profile, member and join/leave callbacks are ignored.
        /// </summary>
        private sealed class NotesListener : INotesChangedDelegate, global::FriendGraph.ISDKErrorDelegate
        {
            public readonly List<INotificationEventArgs<INoteNotification>> Notes = new List<INotificationEventArgs<INoteNotification>>();
            public readonly List<INotificationEventArgs<INoteNotification>> Muted = new List<INotificationEventArgs<INoteNotification>>();
            public readonly List<INotificationEventArgs<INoteReadNotification>> Reads = new List<INotificationEventArgs<INoteReadNotification>>();
            public readonly List<ErrorResponseException> Errors = new List<ErrorResponseException>();

            public void OnNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification) => Notes.Add(notification);
            public void OnMutedNotesChanged(FriendGraphSession session, INotificationEventArgs<INoteNotification> notification) => Muted.Add(notification);
            public void OnChatProfileChanged(FriendGraphSession session, INotificationEventArgs<IChatProfileNotification> notification) { }
            public void OnChatMembersChanged(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification) { }
            public void OnJoinOrLeaveChat(FriendGraphSession session, INotificationEventArgs<IChatNotification> notification) { }
            public void OnNoteReadNumUpdate(FriendGraphSession session, INotificationEventArgs<INoteReadNotification> notification) => Reads.Add(notification);
            public void OnSDKError(FriendGraphSession session, ErrorResponseException exception) => Errors.Add(exception);
        }

        private static void Send(FriendGraphSession from, string toIri, string text)
        {
            // Success hands back true and failure hands back the error object, so the equality
            // check below fails with the error shown instead of a bare false.
            object result = Wait<object>(done => from.CreateNote(toIri, text, 1, (s, t) => done(true), (s, t, e) => done(e)));
            Assert.Equal(true, result);
        }

        [Fact]
        public void FG10_NoteReachesTheReceiversListener()
        {
            NotesListener listener = new NotesListener();
            Manager.RegistNotesChangedDelegate(listener);
            FriendGraphSession alice = Open("acc-alice", "key-alice");
            FriendGraphSession bob = Open("acc-bob", "key-bob");

            // Bob writes to Alice's IRI. The note that arrives names Bob's IRI as its chat, so on
            // the receiving side the chat is keyed by the sender.
            Send(bob, "https://friends-api.example/users/acc-alice", "are you there?");
            Assert.True(Player.RunUntil(() => listener.Notes.Count > 0));
            // Single also fails if the note was delivered more than once.
            INotificationEventArgs<INoteNotification> note = listener.Notes.Single();
            Assert.Equal(Operation.ADD, note.Operation);
            Assert.Equal("https://friends-api.example/users/acc-bob", note.EventArgs.TargetChatIri);
            Assert.Equal(("are you there?", "Bob"), (note.EventArgs.Note.Content, note.EventArgs.Note.Sender.Name));
            Assert.Empty(listener.Errors);
        }

        [Fact]
        public void FG10_MutedChatNotesComeAsMuted()
        {
            NotesListener listener = new NotesListener();
            Manager.RegistNotesChangedDelegate(listener);
            FriendGraphSession carol = Open("acc-carol", "key-carol");
            FriendGraphSession dave = Open("acc-dave", "key-dave");
            // Carol mutes her chat with Dave before he writes. Wait makes sure the mute has been
            // confirmed before Dave's note is sent.
            object muted = Wait<object>(done => carol.MuteChat("https://friends-api.example/users/acc-dave", 1, (s, t) => done(true), (s, t, e) => done(e)));
            Assert.Equal(true, muted);

            Send(dave, "https://friends-api.example/users/acc-carol", "quiet one");
            Assert.True(Player.RunUntil(() => listener.Muted.Count > 0));
            Assert.Equal("quiet one", listener.Muted.Single().EventArgs.Note.Content);
            // Here the muted note comes only through OnMutedNotesChanged and not also through
            // OnNotesChanged.
            Assert.Empty(listener.Notes);
        }

        [Fact]
        public void FG10_RefusedSocketReachesTheErrorListener()
        {
            NotesListener listener = new NotesListener();
            Manager.RegistSDKErrorDelegate(listener);
            // A wrong key still yields a session object. The refusal shows up later, as a
            // WebSocketOpenFail error, while frames run.
            FriendGraphSession session = Open("acc-erin", "wrong-key");

            Assert.NotNull(session);
            Assert.True(Player.RunUntil(() => listener.Errors.Count > 0));
            Assert.Equal(SDKErrorCodes.WebSocketOpenFail, listener.Errors.Single().ErrorResponse.SDKErrorCode);
        }

        [Fact]
        public void FG10_LostServerEndsInReconnectFailure()
        {
            NotesListener listener = new NotesListener();
            Manager.RegistSDKErrorDelegate(listener);
            // A separate server is started here, because stopping the class's shared backend would
            // break the other tests that use it.
            Microsoft.AspNetCore.Builder.WebApplication server = Backend.BackendServer.Start();
            foreach (Configs.BE_HostType host in System.Enum.GetValues(typeof(Configs.BE_HostType)))
            {
                // Every host type is pointed at that server before the session opens, so its
                // socket connects there.
                AbstractHttpRequestManager.HostNames[host] = Backend.BackendServer.BaseUrl(server);
            }
            Open("acc-bob", "key-bob");
            Assert.Empty(listener.Errors);

            // Stopping the server drops the socket. The session's reconnect attempts then fail and
            // report WebSocketReconnectFail.
            server.StopAsync().GetAwaiter().GetResult();
            Assert.True(Player.RunUntil(() => listener.Errors.Count > 0));
            Assert.All(listener.Errors, e => Assert.Equal(SDKErrorCodes.WebSocketReconnectFail, e.ErrorResponse.SDKErrorCode));
            // the failure comes once, after the last try
            Assert.False(Player.RunUntil(() => listener.Errors.Count > 1, 1f));
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        [Fact]
        public void FG11_DummyBackendFillsItsDataAndSimulatesReads()
        {
            DummyBE dummy = DummyBE.Instance;
            Assert.Equal(100, dummy.DummyUsers.UserDatas.Count);
            Assert.StartsWith("https://friends-api.example/users/", dummy.DummyUsers.UserDatas[0].Iri);
            Assert.Equal(FriendshipStatus.ReceiveRequest, dummy.DummyFndReqs.ReceivedFndReq[0].Status);
            Assert.Equal(FriendshipStatus.SendRequest, dummy.DummyFndReqs.SendedFndReq[0].Status);

            // Turning every user into a friend also changes the entries in the received-request
            // list, as the next check shows.
            dummy.SetAllUserToFriend();
            Assert.Equal(FriendshipStatus.Friend, dummy.DummyFndReqs.ReceivedFndReq[0].Status);
            // SimulateReceiveFndReq returns a ValueTask; as a Task it can be polled while frames
            // run. Afterwards the received list holds only the first user, whose status is back to
            // ReceiveRequest.
            System.Threading.Tasks.Task received = dummy.SimulateReceiveFndReq(null).AsTask();
            Assert.True(Player.RunUntil(() => received.IsCompleted));
            Assert.Equal(dummy.DummyUsers.UserDatas[0], dummy.DummyFndReqs.ReceivedFndReq.Single());
            Assert.Equal(FriendshipStatus.ReceiveRequest, dummy.DummyUsers.UserDatas[0].Status);

            NotesListener listener = new NotesListener();
            Manager.RegistNotesChangedDelegate(listener);
            // The read-count notification is checked with no frames run, so it is delivered during
            // the call itself.
            dummy.SimulateNoteReadNumChanged();
            Assert.Single(listener.Reads);
        }
    }
}
