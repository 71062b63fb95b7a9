/*
 * Drives the friend, chat, friend-group, presence and settings calls of FriendGraphSession against
 * one shared FriendGraphBackend fixture. Each test seeds its own users with User(n) and completes
 * callback-style session calls through the Call, Fail and Done helpers. Those helpers turn a
 * success or failure callback into a single Wait result, so a test reads as a straight line of
 * requests and asserts. Push notifications are captured by a Recorder that Listen registers with
 * Manager. Tests poll it with Player.RunUntil and filter by handler name and receiving account.
 * Befriend chains a send and an accept so a test can start from a friendship.
 */
using System.Collections.Generic;
using System.Linq;
using FriendGraph;
using FriendGraph.Model;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.FriendGraph
{
    /// <summary>FG6-FG9: the community API through FriendGraphSession, with users registered per test.</summary>
    public class CommunityTests : FriendGraphScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// xUnit injects the one FriendGraphBackend per test class into every test instance, so
        /// server state outlives a single test; every test therefore uses user numbers no other
        /// test in this class uses (1 to 21).
        /// </summary>
        public CommunityTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>
        /// Both callbacks report into the same done, the success one with its payload r and the
        /// failure one with its error e; asserting the result is not an ErrorResponse makes a
        /// failed request fail the test with the error visible, instead of failing later in the
        /// cast.
        /// </summary>
        private static T Call<T>(System.Action<CompletedCallback<T>, FailedCallback> start)
        {
            // The result is typed object because the two callbacks deliver unrelated types.
            object result = Wait<object>(done => start((s, t, r) => done(r), (s, t, e) => done(e)));
            Assert.IsNotType<ErrorResponse>(result);
            return (T)result;
        }

        /// <summary>
        /// Mirror of Call for expected failures: Assert.IsType requires the exact ErrorResponse
        /// type and returns it typed, so callers read CSErrorCodes directly, while a success hands
        /// back the payload and fails the assertion.
        /// </summary>
        private static ErrorResponse Fail<T>(System.Action<CompletedCallback<T>, FailedCallback> start)
        {
            return Assert.IsType<ErrorResponse>(Wait<object>(done => start((s, t, r) => done(r), (s, t, e) => done(e))));
        }

        /// <summary>
        /// CompletedCallback carries no payload, so success is signalled as true; an ErrorResponse
        /// then shows up as an inequality with true.
        /// </summary>
        private static void Done(System.Action<CompletedCallback, FailedCallback> start)
        {
            Assert.Equal(true, Wait<object>(done => start((s, t) => done(true), (s, t, e) => done(e))));
        }

        /// <summary>
        /// Same prefix User(n) puts on every IRI, so Root + "1" is user 1's IRI.
        /// </summary>
        private const string Root = "https://friends-api.example/users/acc-u";

        /// <summary>Records every notification a listener gets, by method name.</summary>
        private sealed class Recorder : IFriendRequestsDelegate, IFriendListDelegate, IUserOnlineStatusUpdateDelegate, IFriendGroupMemberUpdateDelegate, INotesChangedDelegate, IChatListUpdateDelegate
        {
            /// <summary>
            /// One entry per notification in arrival order, holding the handler name, the session
            /// that received it and its event args.
            /// </summary>
            public readonly List<(string Method, FriendGraphSession Session, object Args)> Calls = new List<(string, FriendGraphSession, object)>();

            /// <summary>
            /// Filters on the receiving session's AccountID, not on the sender, and casts the args
            /// to T; tests pass object when only presence or count matters. The query is lazy, so a
            /// RunUntil predicate sees new entries each time it is re-evaluated.
            /// </summary>
            public IEnumerable<T> Of<T>(string method, string account) => Calls.Where(c => c.Method == method && c.Session.AccountID == account).Select(c => (T)c.Args);

            /// <summary>
            /// Every handler stores nameof of itself, which is what the string literals passed to
            /// Of must match.
            /// </summary>
            public void OnFriendSendRequestsChange(FriendGraphSession s, INotificationEventArgs<IUsersListNotification> n) => Calls.Add((nameof(OnFriendSendRequestsChange), s, n));
            public void OnFriendReceiveRequestsChange(FriendGraphSession s, INotificationEventArgs<IUsersListNotification> n) => Calls.Add((nameof(OnFriendReceiveRequestsChange), s, n));
            public void OnFriendListChange(FriendGraphSession s, INotificationEventArgs<IUsersListNotification> n) => Calls.Add((nameof(OnFriendListChange), s, n));
            public void OnUserOnlineStatusUpdate(FriendGraphSession s, INotificationEventArgs<IOnlineStatus> n) => Calls.Add((nameof(OnUserOnlineStatusUpdate), s, n));
            public void OnOtherUserOnlineStatusUpdate(FriendGraphSession s, INotificationEventArgs<IUserOnlineStatusChangeNotification> n) => Calls.Add((nameof(OnOtherUserOnlineStatusUpdate), s, n));
            public void OnFriendGroupMemberAdd(FriendGraphSession s, INotificationEventArgs<IFriendGroupMemberChangeNotification> n) => Calls.Add((nameof(OnFriendGroupMemberAdd), s, n));
            public void OnFriendGroupMemberRemove(FriendGraphSession s, INotificationEventArgs<IFriendGroupMemberChangeNotification> n) => Calls.Add((nameof(OnFriendGroupMemberRemove), s, n));
            public void OnNotesChanged(FriendGraphSession s, INotificationEventArgs<INoteNotification> n) => Calls.Add((nameof(OnNotesChanged), s, n));
            public void OnMutedNotesChanged(FriendGraphSession s, INotificationEventArgs<INoteNotification> n) => Calls.Add((nameof(OnMutedNotesChanged), s, n));
            public void OnChatProfileChanged(FriendGraphSession s, INotificationEventArgs<IChatProfileNotification> n) => Calls.Add((nameof(OnChatProfileChanged), s, n));
            public void OnChatMembersChanged(FriendGraphSession s, INotificationEventArgs<IChatNotification> n) => Calls.Add((nameof(OnChatMembersChanged), s, n));
            public void OnJoinOrLeaveChat(FriendGraphSession s, INotificationEventArgs<IChatNotification> n) => Calls.Add((nameof(OnJoinOrLeaveChat), s, n));
            public void OnNoteReadNumUpdate(FriendGraphSession s, INotificationEventArgs<INoteReadNotification> n) => Calls.Add((nameof(OnNoteReadNumUpdate), s, n));
            public void OnChatListChange(FriendGraphSession s, INotificationEventArgs<IUsersListNotification> n) => Calls.Add((nameof(OnChatListChange), s, n));
        }

        /// <summary>
        /// One recorder is registered for every delegate interface it implements; the friend-group
        /// interface goes through the generic RegistDelegate. Notifications for several sessions
        /// can reach the same recorder, which is why Of filters by account.
        /// </summary>
        private Recorder Listen()
        {
            Recorder recorder = new Recorder();
            Manager.RegistFriendRequestsChangedDelegate(recorder);
            Manager.RegistFriendListChangedDelegate(recorder);
            Manager.RegistUserOnlineStatusUpdateDelegate(recorder);
            Manager.RegistDelegate<IFriendGroupMemberUpdateDelegate>(recorder);
            Manager.RegistNotesChangedDelegate(recorder);
            Manager.RegistChatListUpdateDelegate(recorder);
            return recorder;
        }

        [Fact]
        public void FG6_FriendRequestsFromSendToAccept()
        {
            // Listening starts before any request is sent, so the notifications the steps below
            // trigger can be recorded.
            Recorder recorder = Listen();
            var uma = User(1);
            var victor = User(2);
            Done((ok, fail) => uma.Session.SendFriendRequest(victor.User, 1, ok, fail));
            // Assert.True turns a false result from RunUntil into a test failure; acc-u2 is
            // victor, the receiver of the request.
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnFriendReceiveRequestsChange", "acc-u2").Any()));
            var received = recorder.Of<INotificationEventArgs<IUsersListNotification>>("OnFriendReceiveRequestsChange", "acc-u2").Single();
            // Single() also checks that exactly one receive notification arrived, an ADD naming
            // Uma as the sender.
            Assert.Equal((Operation.ADD, "Uma"), (received.Operation, received.EventArgs.ObjectUserList.Single().Name));

            // Victor has sent nothing, so Send.Total is 0, while his received list holds only Uma
            // with status ReceiveRequest.
            IFriendSendReceiveRequests requests = Call<IFriendSendReceiveRequests>((ok, fail) => victor.Session.GetFriendRequests(0, 10, 0, 10, 2, ok, fail));
            Assert.Equal((0, "Uma"), (requests.Send.Total, requests.Receive.Data.Single().Name));
            Assert.Equal(FriendshipStatus.ReceiveRequest, requests.Receive.Data.Single().Status);
            // Uma's sent requests can be searched by the lowercase fragment "vic" and still match
            // "Victor".
            Assert.Equal("Victor", Call<IUsers>((ok, fail) => uma.Session.SearchSendedFriendRequests("vic", 0, 10, 3, ok, fail)).Data.Single().Name);
            // Sending to the same user again is refused with send_request_list_error; the
            // two-argument success callback is adapted to ok with a null payload so it fits
            // Fail<object>.
            Assert.Equal(CSErrorCodes.send_request_list_error, Fail<object>((ok, fail) => uma.Session.SendFriendRequest(victor.User, 4, (s, t) => ok(s, t, null), fail)).CSErrorCodes);

            // After the accept both sides change: Uma's friend list shows Victor as Friend, Uma
            // gets OnFriendListChange, Victor's received list empties and his relationship to user
            // 1 reads Friend.
            Done((ok, fail) => victor.Session.AcceptFriendRequest(uma.User, 5, ok, fail));
            IUsers friends = Call<IUsers>((ok, fail) => uma.Session.GetFriendList(0, 10, 6, ok, fail));
            Assert.Equal(("Victor", FriendshipStatus.Friend), (friends.Data.Single().Name, friends.Data.Single().Status));
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnFriendListChange", "acc-u1").Any()));
            Assert.Equal(0, Call<IUsers>((ok, fail) => victor.Session.GetReceivedFriendRequests(0, 10, 7, ok, fail)).Total);
            Assert.Equal(FriendshipStatus.Friend, Call<IUserRelationship>((ok, fail) => victor.Session.GetUserRelationship(Root + "1", 8, ok, fail)).Status);
        }

        [Fact]
        public void FG6_UndoRejectRemoveAndTheirRules()
        {
            var paul = User(13);
            var wendy = User(3);
            Done((ok, fail) => paul.Session.SendFriendRequest(wendy.User, 1, ok, fail));
            // Undoing removes the pending request, so Wendy sees no received requests and
            // accepting Paul fails with receive_request_list_error.
            Done((ok, fail) => paul.Session.UndoSendFriendRequest(wendy.User, 2, ok, fail));
            Assert.Equal(0, Call<IUsers>((ok, fail) => wendy.Session.GetReceivedFriendRequests(0, 10, 3, ok, fail)).Total);
            Assert.Equal(CSErrorCodes.receive_request_list_error, Fail<object>((ok, fail) => wendy.Session.AcceptFriendRequest(paul.User, 4, (s, t) => ok(s, t, null), fail)).CSErrorCodes);

            Done((ok, fail) => wendy.Session.SendFriendRequest(paul.User, 5, ok, fail));
            // A rejected request leaves the pair with status None, so removing or favouriting
            // Wendy fails with list_error because she is not a friend.
            Done((ok, fail) => paul.Session.RejectFriendRequest(wendy.User, 6, ok, fail));
            Assert.Equal(FriendshipStatus.None, Call<IUserProfile>((ok, fail) => paul.Session.GetUserProfile(wendy.User, 7, ok, fail)).Status);
            Assert.Equal(CSErrorCodes.list_error, Fail<object>((ok, fail) => paul.Session.RemoveFriend(wendy.User, 8, (s, t) => ok(s, t, null), fail)).CSErrorCodes);
            Assert.Equal(CSErrorCodes.list_error, Fail<object>((ok, fail) => paul.Session.AddFavoriteFriend(wendy.User.Iri, 9, (s, t) => ok(s, t, null), fail)).CSErrorCodes);
        }

        [Fact]
        public void FG6_FriendsSearchesFavouritesNicknamesAndMutualFriends()
        {
            var lena = User(14);
            var kira = User(15);
            var jack = User(16);
            // Lena and Kira are both friends of Jack but not of each other, which the non-friend
            // search and mutual-friend checks below depend on.
            Befriend(lena, jack);
            Befriend(kira, jack);
            Assert.Equal("Jack", Call<IUsers>((ok, fail) => lena.Session.SearchFriends("jac", 0, 10, 1, ok, fail)).Data.Single().Name);
            // A name-like string finds nothing through the ID search.
            Assert.Equal(0, Call<IUsers>((ok, fail) => lena.Session.SearchFriendsByID("Jack J", 0, 10, 2, ok, fail)).Total);
            // Contains rather than Single, since users seeded by other tests on the shared backend
            // may also match "i".
            Assert.Contains("Kira", Call<IUsers>((ok, fail) => lena.Session.SearchUnfriends("i", 0, 10, 3, ok, fail)).Data.Select(u => u.Name));
            Assert.Equal("Lena", Call<IUsers>((ok, fail) => kira.Session.SearchUsers("lena", 0, 10, 4, ok, fail)).Data.Single().Name);

            // Favouriting takes the friend's IRI, and the favourite list returns that same IRI.
            Done((ok, fail) => lena.Session.AddFavoriteFriend(jack.User.Iri, 5, ok, fail));
            Assert.Equal(jack.User.Iri, Call<IDatas<IUserOnLineInfoStatus>>((ok, fail) => lena.Session.GetFavoriteFriendsList("svc", 6, ok, fail)).Data.Single().Iri);
            // Jack sets no presence in this test, and the "offline" filter still finds him.
            Assert.Single(Call<IDatas<IUserOnLineInfoStatus>>((ok, fail) => lena.Session.SearchFavoriteFriends("ja", "offline", "svc", 7, ok, fail)).Data);
            Assert.Equal("W", Call<IUser>((ok, fail) => lena.Session.SetFriendNickName(jack.User.Iri, "W", 8, ok, fail)).NickName);

            // One entry comes back per IRI asked about; for Kira the only mutual friend with Lena
            // is Jack.
            IDatas<IUserFriendInfos> mutual = Call<IDatas<IUserFriendInfos>>((ok, fail) => lena.Session.GetFriendMutualFriends(new[] { kira.User.Iri }, "svc", 9, ok, fail));
            Assert.Equal((kira.User.Iri, "Jack"), (mutual.Data.Single().Iri, mutual.Data.Single().Data.Single().Name));
            Assert.Equal("Lena", Call<IUserRelationship>((ok, fail) => lena.Session.GetCurrentUser(10, ok, fail)).Name);
            Assert.Equal(new[] { "Kira" }, Call<UserOnLineInfoList>((ok, fail) => lena.Session.GetUsersInfoList(new IUser[] { kira.User }, "svc", 11, ok, fail)).Data.Select(u => u.Name));

            // Removing a friend also drops him from favourites, so the list total falls to 0.
            Done((ok, fail) => lena.Session.RemoveFriend(jack.User, 12, ok, fail));
            Assert.Equal(0, Call<IDatas<IUserOnLineInfoStatus>>((ok, fail) => lena.Session.GetFavoriteFriendsList("svc", 13, ok, fail)).Total);
        }

        [Fact]
        public void FG7_PrivateNotesPagingAndReadReceipts()
        {
            // Registered before the notes are created so all three note notifications can be
            // counted.
            Recorder recorder = Listen();
            var xavier = User(4);
            var yara = User(5);
            foreach (string text in new[] { "one", "two", "three" })
            {
                Done((ok, fail) => xavier.Session.CreateNote(yara.User.Iri, text, 1, ok, fail));
            }
            // Yara gets one OnNotesChanged per note but only one OnChatListChange, which Single on
            // the next line checks, because the new chat appears in her list once.
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnNotesChanged", "acc-u5").Count() == 3));
            var listed = recorder.Of<INotificationEventArgs<IUsersListNotification>>("OnChatListChange", "acc-u5").Single();
            Assert.Equal("Xavier", listed.EventArgs.ObjectUserList.Single().Name);
            IChat chat = Call<IChat>((ok, fail) => yara.Session.GetChat(xavier.User.Iri, 2, ok, fail));
            // All three notes are unread and the chat's Note is the last one sent, "three".
            Assert.Equal((ChatType.Private_Chat, 3, "three"), (chat.Type, chat.ReadStatus.UnreadCount, chat.Note.Content));

            // With three notes, the window at 1, 1 holds only the middle note, "two", while Total
            // still counts all three.
            INotes page = Call<INotes>((ok, fail) => yara.Session.GetNotesWithIri(xavier.User.Iri, 1, 1, 3, ok, fail));
            Assert.Equal(("two", 3), (page.Data.Single().Content, page.Total));
            // Before and after the middle note each return exactly one of the other two notes.
            Assert.Equal("one", Call<INotes>((ok, fail) => yara.Session.GetNotesBeforeNote(xavier.User.Iri, page.Data[0].Iri, 0, 5, 4, ok, fail)).Data.Single().Content);
            Assert.Equal("three", Call<INotes>((ok, fail) => yara.Session.GetNotesAfterNote(xavier.User.Iri, page.Data[0].Iri, 0, 5, 5, ok, fail)).Data.Single().Content);

            // Reading up to "two" leaves only "three" unread, so UnreadCount goes from 3 to 1, and
            // the sender, acc-u4, is notified.
            Done((ok, fail) => yara.Session.ReadNotes(xavier.User.Iri, page.Data[0], 6, ok, fail));
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnNoteReadNumUpdate", "acc-u4").Any()));
            var read = recorder.Of<INotificationEventArgs<INoteReadNotification>>("OnNoteReadNumUpdate", "acc-u4").Single().EventArgs;
            Assert.Equal(yara.User.Iri, read.TargetNoteIri);
            Assert.Equal(1, Call<IChats>((ok, fail) => yara.Session.GetChats(0, 10, 7, ok, fail)).Data.Single().ReadStatus.UnreadCount);
            // Xavier's view of the note at 2, 1 shows ReadNum 1 after Yara's read.
            Assert.Equal(1, Call<INotes>((ok, fail) => xavier.Session.GetNotesWithIri(yara.User.Iri, 2, 1, 8, ok, fail)).Data.Single().ReadNum);
        }

        [Fact]
        public void FG7_GroupChatsMembersSearchesHideAndMute()
        {
            var zane = User(6);
            var ivy = User(17);
            var hugo = User(18);
            // The creator is added with Ivy, so adding Hugo brings the member count to 3, and
            // Success lists only Hugo's IRI.
            IChat trip = Call<IChat>((ok, fail) => zane.Session.CreateGroupChat("Trip", "summer", new[] { ivy.User }, 1, ok, fail));
            Assert.Equal(new[] { "https://friends-api.example/users/acc-u18" }, Call<IGroupChatMemberResponse>((ok, fail) => zane.Session.CreateGroupChatMember(trip, new[] { hugo.User }, 2, ok, fail)).Success);
            Assert.Equal(3, Call<IUsers>((ok, fail) => ivy.Session.GetGroupChatMembers(trip, 0, 10, 3, ok, fail)).Total);
            Assert.Single(Call<IGroupChatMemberResponse>((ok, fail) => zane.Session.RemoveGroupChatMember(trip, hugo.User, 4, ok, fail)).Success);
            // PatchChat returns the updated chat, and the searches below find it under the new
            // name.
            Assert.Equal("Trip 2", Call<IChat>((ok, fail) => zane.Session.PatchChat("Trip 2", "autumn", trip, 5, ok, fail)).Name);
            Done((ok, fail) => zane.Session.CreateNote(trip.TargetIri, "tickets booked", 6, ok, fail));

            // Group-name search matches the lowercase "trip", the private-chat search finds
            // nothing, and content search finds the chat through the note text.
            Assert.Equal("Trip 2", Call<IChats>((ok, fail) => ivy.Session.SearchGroupChatsName("trip", 0, 10, 7, ok, fail)).Data.Single().Name);
            Assert.Equal(0, Call<IChats>((ok, fail) => ivy.Session.SearchPrivateChatsName("trip", 0, 10, 8, ok, fail)).Total);
            Assert.Equal("Trip 2", Call<IChats>((ok, fail) => ivy.Session.SearchNotesContent("tickets", 0, 10, 9, ok, fail)).Data.Single().Name);
            Assert.Single(Call<IChats>((ok, fail) => ivy.Session.SearchMixChats("trip", 0, 10, 10, ok, fail)).Data);

            // Muting puts the chat in the muted list; it is unmuted before hiding so the hide
            // alone empties Ivy's chat list.
            Done((ok, fail) => ivy.Session.MuteChat(trip.TargetIri, 11, ok, fail));
            Assert.Equal(trip.TargetIri, Call<IChats>((ok, fail) => ivy.Session.GetMutedChats(0, 10, 12, ok, fail)).Data.Single().TargetIri);
            Done((ok, fail) => ivy.Session.UnmuteChat(trip.TargetIri, 13, ok, fail));
            Done((ok, fail) => ivy.Session.HideChat(trip.TargetIri, 14, ok, fail));
            Assert.Equal(0, Call<IChats>((ok, fail) => ivy.Session.GetChats(0, 10, 15, ok, fail)).Total);
            // After leaving, Ivy can no longer read the chat and gets group_permission_error.
            Done((ok, fail) => ivy.Session.LeaveGroupChat(trip, 16, ok, fail));
            Assert.Equal(CSErrorCodes.group_permission_error, Fail<IChat>((ok, fail) => ivy.Session.GetChat(trip.TargetIri, 17, ok, fail)).CSErrorCodes);
        }

        [Fact]
        public void FG7_UploadImageWithProgressThenFileNote()
        {
            var gail = User(19);
            var finn = User(20);
            List<float> progress = new List<float>();
            // Wait is called directly because UploadImage also takes a progress callback, which
            // Call's signature has no slot for. The success payload is the file key, equal to the
            // uploaded name, and the last progress value is 1f.
            object uploaded = Wait<object>(done => gail.Session.UploadImage("photo-1.jpg", new byte[64 * 1024], 1, (s, t, key) => done(key), (s, t, e) => done(e), (s, t, p) => progress.Add(p)));
            Assert.Equal("photo-1.jpg", uploaded);
            Assert.Equal(1f, progress.Last());

            // fileKey points at the upload above; Name and Type of the note's file come from name
            // and type here.
            FileNodeData file = new FileNodeData { name = "photo", type = "image/jpeg", fileKey = "photo-1.jpg" };
            Done((ok, fail) => gail.Session.CreateFileNote(finn.User.Iri, new[] { file }, 2, ok, fail));
            INote note = Call<INotes>((ok, fail) => finn.Session.GetNotesWithIri(gail.User.Iri, 0, 1, 3, ok, fail)).Data.Single();
            Assert.Equal(("photo", "image/jpeg"), (note.Files.Single().Name, note.Files.Single().Type));

            // A key that was never uploaded makes CreateFileNote fail with iri_not_found_error.
            FileNodeData missing = new FileNodeData { name = "x", type = "image/png", fileKey = "never-uploaded" };
            Assert.Equal(CSErrorCodes.iri_not_found_error, Fail<object>((ok, fail) => gail.Session.CreateFileNote(finn.User.Iri, new[] { missing }, 4, (s, t) => ok(s, t, null), fail)).CSErrorCodes);
        }

        [Fact]
        public void FG8_FriendGroupsAndGroupChatsWithTheSameMembers()
        {
            Recorder recorder = Listen();
            var quinn = User(7);
            var ruth = User(8);
            var sam = User(9);
            // The creator is not counted as a member, so MembersNum is 1 with Ruth alone.
            IFriendGroupInfo climbers = Call<IFriendGroupInfo>((ok, fail) => quinn.Session.CreateFriendGroup("Climbers", new[] { ruth.User.Iri }, "svc", 1, ok, fail));
            Assert.Equal(("Climbers", 1, "Ruth"), (climbers.Name, climbers.MembersNum, climbers.Members.Single().Name));
            string id = climbers.FriendGroupID;

            // Sam is new and lands in Success; Ruth is already in the group and lands in
            // Duplicate, so one call can report both.
            IGroupChatMemberResponse added = Call<IGroupChatMemberResponse>((ok, fail) => quinn.Session.AddFriendGroupMembers(id, new[] { sam.User.Iri, ruth.User.Iri }, 2, ok, fail));
            Assert.Equal((sam.User.Iri, ruth.User.Iri), (added.Success.Single(), added.Duplicate.Single()));
            // The owner's session, acc-u7, is notified, and the notification's Iri is the group
            // ID.
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnFriendGroupMemberAdd", "acc-u7").Any()));
            Assert.Equal(id, recorder.Of<INotificationEventArgs<IFriendGroupMemberChangeNotification>>("OnFriendGroupMemberAdd", "acc-u7").Single().EventArgs.Iri);

            // The result is not inspected; Call only checks that the removal did not fail.
            Call<IGroupChatMemberResponse>((ok, fail) => quinn.Session.RemoveFriendGroupMembers(id, new[] { ruth.User.Iri }, 3, ok, fail));
            Assert.Equal("Crag", Call<IFriendGroupInfo>((ok, fail) => quinn.Session.RenameFriendGroup(id, "Crag", "svc", 4, ok, fail)).Name);
            // After removing Ruth, Sam is the group's only member.
            Assert.Equal(new[] { sam.User.Iri }, Call<IFriendGroupInfo>((ok, fail) => quinn.Session.GetFriendGroup(id, "svc", 5, ok, fail)).Members.Select(m => m.Iri));
            Assert.Equal("Crag", Call<IDatas<IFriendGroup>>((ok, fail) => quinn.Session.GetFriendGroupList(6, ok, fail)).Data.Single().Name);
            Assert.Single(Call<IDatas<IFriendGroup>>((ok, fail) => quinn.Session.SearchFriendGroup("cr", "svc", 7, ok, fail)).Data);

            // Two chats: Bouldering with Sam, and Everyone with Sam and Ruth.
            IChat withSam = Call<IChat>((ok, fail) => quinn.Session.CreateGroupChat("Bouldering", "", new[] { sam.User }, 8, ok, fail));
            Call<IChat>((ok, fail) => quinn.Session.CreateGroupChat("Everyone", "", new[] { sam.User, ruth.User }, 9, ok, fail));
            // Looked up by group ID, whose only member is now Sam, just Bouldering matches. Looked
            // up by IRIs given in a different order from the chat's creation, Everyone still
            // matches.
            Assert.Equal(withSam.TargetIri, Call<IDatas<IGroupChatInfo>>((ok, fail) => quinn.Session.GetGroupChatsListWithSameMembers(id, 10, ok, fail)).Data.Single().Iri);
            Assert.Equal("Everyone", Call<IDatas<IGroupChatInfo>>((ok, fail) => quinn.Session.GetGroupChatsListWithSameMembers(new[] { ruth.User.Iri, sam.User.Iri }, 11, ok, fail)).Data.Single().Name);

            // Once the group is removed, reading it fails with iri_not_found_error.
            Done((ok, fail) => quinn.Session.RemoveFriendGroup(id, 12, ok, fail));
            Assert.Equal(CSErrorCodes.iri_not_found_error, Fail<IFriendGroupInfo>((ok, fail) => quinn.Session.GetFriendGroup(id, "svc", 13, ok, fail)).CSErrorCodes);
        }

        [Fact]
        public void FG9_PresenceReachesFriendsAsTheyShowIt()
        {
            Recorder recorder = Listen();
            var tom = User(10);
            var nina = User(11);
            // Presence updates go to friends, so Tom and Nina are made friends first.
            Befriend(tom, nina);
            Done((ok, fail) => tom.Session.SetUserOnlineLocationAndStatus("room-7", "online", "vr://room-7", "svc", 1, ok, fail));
            // Both Nina (acc-u11) and Tom himself (acc-u10) must be notified before the test goes
            // on.
            Assert.True(Player.RunUntil(() => recorder.Of<object>("OnOtherUserOnlineStatusUpdate", "acc-u11").Any() && recorder.Of<object>("OnUserOnlineStatusUpdate", "acc-u10").Any()));
            var seen = recorder.Of<INotificationEventArgs<IUserOnlineStatusChangeNotification>>("OnOtherUserOnlineStatusUpdate", "acc-u11").Single().EventArgs;
            Assert.Equal((tom.User.Iri, "online", "room-7"), (seen.Iri, seen.OnlineStatus, seen.Locations.Single().Name));

            OnlineLocationsAndStatuses statuses = Call<OnlineLocationsAndStatuses>((ok, fail) => nina.Session.GetUsersOnlineLocationsAndStatuses(new IUser[] { tom.User }, "svc", 2, ok, fail));
            Assert.Equal(("online", "room-7"), (statuses.Data.Single().OnlineStatus, statuses.Data.Single().OnlineLocation));
            Assert.Equal("Tom", Call<IUsers>((ok, fail) => nina.Session.SearchUsersOnline("to", 0, 10, "svc", 3, ok, fail)).Data.Single().Name);

            // Hiding the location makes friends see an empty location; hiding the status then
            // makes them see "offline".
            Assert.False(Call<ShowOnlineLocationResp>((ok, fail) => tom.Session.SetUserShowLocationSetting(false, 4, ok, fail)).ShowOnlineLocation);
            Assert.Equal("", Call<OnlineLocationsAndStatuses>((ok, fail) => nina.Session.GetUsersOnlineLocationsAndStatuses(new IUser[] { tom.User }, "svc", 5, ok, fail)).Data.Single().OnlineLocation);
            Call<ShowOnlineStatusResp>((ok, fail) => tom.Session.SetUserShowStatusSetting(false, 6, ok, fail));
            Assert.Equal("offline", Call<OnlineLocationsAndStatuses>((ok, fail) => nina.Session.GetUsersOnlineLocationsAndStatuses(new IUser[] { tom.User }, "svc", 7, ok, fail)).Data.Single().OnlineStatus);
            // Nina's heartbeat reports "online", unaffected by Tom's hidden status.
            Assert.Equal("online", Call<IUserHeartBeatStatus>((ok, fail) => nina.Session.SendHeartBeat("svc", 8, ok, fail)).OnlineStatus);
        }

        [Fact]
        public void FG9_SettingsAndDeletingTheUser()
        {
            var eve = User(21);
            var omar = User(12);
            // With Omar unsearchable, Eve's search for "omar" returns a total of 0.
            Assert.False(Call<IUserSearchable>((ok, fail) => omar.Session.UpdateUserSearchable(false, 1, ok, fail)).Searchable);
            Assert.Equal(0, Call<IUsers>((ok, fail) => eve.Session.SearchUsers("omar", 0, 10, 2, ok, fail)).Total);
            Assert.False(Call<IUserStatus>((ok, fail) => omar.Session.SetMessageNotification(false, 3, ok, fail)).MessageNotification);
            Assert.False(Call<IUserStatus>((ok, fail) => omar.Session.SetListFriend(false, 4, ok, fail)).ListFriend);
            // Each setter returns the new setting, and the following getter reads back the same
            // value.
            Assert.True(Call<IUserUploadSetting>((ok, fail) => omar.Session.SetUploadSetting(true, 5, ok, fail)).UploadAccept);
            Assert.True(Call<IUserUploadSetting>((ok, fail) => omar.Session.GetUploadSetting(6, ok, fail)).UploadAccept);
            Assert.False(Call<ICommunityServiceUsed>((ok, fail) => omar.Session.SetIsusedCommunityService(false, 7, ok, fail)).IsUsed);
            Assert.False(Call<ICommunityServiceUsed>((ok, fail) => omar.Session.GetIsusedCommunityService(8, ok, fail)).IsUsed);
            Assert.Equal("Omar K", Call<IUserStatus>((ok, fail) => omar.Session.PatchUserName("Omar K", 9, ok, fail)).Name);
            // A whitespace-only name is refused with name_error.
            Assert.Equal(CSErrorCodes.name_error, Fail<IUserStatus>((ok, fail) => omar.Session.PatchUserName(" ", 10, ok, fail)).CSErrorCodes);

            // After deletion, Omar's own session gets user_not_found_error for the current user.
            Assert.True(Call<bool>((ok, fail) => omar.Session.DeleteUser(11, ok, fail)));
            Assert.Equal(CSErrorCodes.user_not_found_error, Fail<IUserRelationship>((ok, fail) => omar.Session.GetCurrentUser(12, ok, fail)).CSErrorCodes);
        }

        /// <summary>Seed user uN (acc-uN, key-uN) with an open session.</summary>
        private (FriendGraphSession Session, UserRelationship User) User(int n)
        {
            // Account ID and key are both built from n, and the IRI uses the same form as Root, so
            // user n is always acc-u + n. Only Iri is set on the UserRelationship passed to the
            // session calls.
            FriendGraphSession session = Open("acc-u" + n, "key-u" + n);
            UserRelationship user = new UserRelationship();
            user.Iri = "https://friends-api.example/users/acc-u" + n;
            return (session, user);
        }

        /// <summary>
        /// The send must come before the accept; FG6 shows that accepting without a pending request
        /// fails with receive_request_list_error. Done asserts both steps.
        /// </summary>
        private static void Befriend((FriendGraphSession Session, UserRelationship User) a, (FriendGraphSession Session, UserRelationship User) b)
        {
            Done((ok, fail) => a.Session.SendFriendRequest(b.User, 1, ok, fail));
            Done((ok, fail) => b.Session.AcceptFriendRequest(a.User, 2, ok, fail));
        }
    }
}
