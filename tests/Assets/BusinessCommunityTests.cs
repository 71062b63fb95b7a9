/*
 * Tests the business community manager after sign-in by calling its methods directly. Wait,
 * imported from FriendGraphScene, blocks until a callback fires and turns it into a return value.
 * Call and Done adapt the manager's two callback shapes to Wait, so a failure comes back as the
 * ErrorResponse instead of a result. Chat-list refreshes are seen through
 * BusinessCommunityChatsChanged events, which are collected from construction on. RetrieveChats
 * empties the collection before each refresh, so the event that follows is the refresh's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using Tests.FriendGraph;
using UnityEngine.StandIn;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Events.BusinessCommunity;
using VRMeeting.Events.FriendGraph;
using Xunit;
using static Tests.FriendGraph.FriendGraphScene;

namespace Tests.Assets
{
    using global::FriendGraph.Business;

    /// <summary>AB16: the business community as the start's sign-in opens it, over the backend's FriendGraph business API.</summary>
    public class BusinessCommunityTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// A user is named to the API by IRI; these two are the seeded users added to group chats.
        /// </summary>
        private const string BobIri = "https://friends-api.example/users/acc-bob";
        private const string CarolIri = "https://friends-api.example/users/acc-carol";

        /// <summary>
        /// Filled from the constructor on, so it also catches the change raised when sign-in opens
        /// the community.
        /// </summary>
        private readonly List<BusinessCommunityChatsChanged> chatsChanged = new List<BusinessCommunityChatsChanged>();

        public BusinessCommunityTests(FriendGraphBackend backend) : base(backend)
        {
            EventBus.StartListeningEvent<BusinessCommunityChatsChanged>(chatsChanged.Add);
        }

        private static VRMeetingTALRATIXCommunityManager Community => VRMeetingTALRATIXCommunityManager.instance;

        /// <summary>
        /// Wait&lt;object&gt; settles on whichever callback fires: the result r on success, the
        /// error e on failure. The IsNotType assert turns a failure into a test failure that shows
        /// the error, before the cast to T.
        /// </summary>
        private static T Call<T>(Action<CompletedCallback<T>, FailedCallback> start)
        {
            object result = Wait<object>(done => start((s, t, r) => done(r), (s, t, e) => done(e)));
            Assert.IsNotType<ErrorResponse>(result);
            return (T)result;
        }

        /// <summary>
        /// Returns true boxed as object when the call completes and the ErrorResponse when it
        /// fails, so tests compare with Assert.Equal(true, …) or unwrap with Assert.IsType.
        /// </summary>
        private static object Done(Action<CompletedCallback, FailedCallback> start)
        {
            return Wait<object>(done => start((s, t) => done(true), (s, t, e) => done(e)));
        }

        /// <summary>
        /// Clears the collected events, asks for a refresh and waits up to 10 s for the next change
        /// event, then returns the manager's list as that refresh left it.
        /// </summary>
        private List<IBusinessChat> RetrieveChats()
        {
            chatsChanged.Clear();
            Community.RetrieveChats(null, null);
            Assert.True(Player.RunUntil(() => chatsChanged.Count > 0, 10f));
            return Community.ChatsList;
        }

        [Fact]
        public void AB16_SignInOpensTheCommunityAndItsChats()
        {
            bool userChanged = false;
            EventBus.StartListeningEvent<BusinessCommunityCurrentUserDataChanged>(e => userChanged = true);
            // Signing in to room 1001 opens the community by itself; the first chat change shows
            // that its chats have loaded.
            Assert.True(SignIn("alice", "1001", "1234"));
            Assert.True(Player.RunUntil(() => chatsChanged.Count > 0, 10f));
            Assert.True(userChanged);
            Assert.Equal("Alice", Community.Me.Name);
            Assert.Equal(new[] { "org-1" }, Community.Me.OrgIds);
            // The seed gives alice two chats, one of them unread.
            Assert.Equal(2, Community.ChatsList.Count);
            Assert.True(Community.HasUnreadChat());

            IBusinessChat design = Community.ChatsList.Single(c => c.Name == "Design");
            // A failure yields null, which makes the next line throw and fail the test.
            List<IBusinessNote> notes = Wait<List<IBusinessNote>>(done => Community.GetChatNotes(design.TargetIri, (t, n) => done(n), (s, t, e) => done(null)));
            Assert.Equal(new[] { "Draft is up" }, notes.Select(n => n.Content));
            List<UserRelationship> members = Wait<List<UserRelationship>>(done => Community.RetrieveOrgMembers("org-1", done, e => done(null)));
            Assert.Contains("Bob", members.Select(m => m.Name));
            // Every member's head icon URL must answer with a success status from the backend.
            Assert.All(members, m => Assert.True(new HttpClient().GetAsync(m.HeadIconDataUrl).Result.IsSuccessStatusCode, m.HeadIconDataUrl));

            IBusinessChat launch = Call<IBusinessChat>((ok, fail) => Community.CreateGroupChat("Launch", "go live", new IUser[] { new UserInfo { Iri = BobIri } }, "org-1", false, 1, ok, fail));
            // A Chat carrying only the TargetIri is what PatchChat and LeaveGroupChat get here.
            Chat launchChat = new Chat { TargetIri = launch.TargetIri };
            Assert.Equal("Go-live", Call<IBusinessChat>((ok, fail) => Community.PatchChat("Go-live", "", launchChat, 2, ok, fail)).Name);
            IUser[] carol = { new UserInfo { Iri = CarolIri } };
            // Success lists the IRIs for which the add, and then the removal, went through.
            Assert.Equal(new[] { CarolIri }, Call<IGroupChatMemberResponse>((ok, fail) => Community.AddGroupChatMembers(launch.TargetIri, carol, 3, ok, fail)).Success);
            Assert.Equal(new[] { CarolIri }, Call<IGroupChatMemberResponse>((ok, fail) => Community.RemoveFriendGroupMembers(launch.TargetIri, carol, 4, ok, fail)).Success);
            Assert.Equal(true, Done((ok, fail) => Community.MuteChat(launch.TargetIri, 5, ok, fail)));
            Assert.Equal(true, Done((ok, fail) => Community.UnmuteChat(launch.TargetIri, 6, ok, fail)));
            // Names are sorted so the check doesn't depend on list order: the two seeded chats
            // plus the renamed new one.
            Assert.Equal(new[] { "Bob", "Design", "Go-live" }, RetrieveChats().Select(c => c.Name).OrderBy(n => n));
            // Single holds because RetrieveChats cleared the events, and the refresh must report
            // the new chat among the added ones.
            Assert.Contains("Go-live", chatsChanged.Single().addedChats.Select(c => c.Name));

            Assert.Equal(true, Done((ok, fail) => Community.LeaveGroupChat(launchChat, 7, ok, fail)));
            Assert.Equal(2, RetrieveChats().Count);
            // Leaving drops the chat, and the next refresh reports it as removed.
            Assert.Contains("Go-live", chatsChanged.Single().removedChats.Select(c => c.Name));
        }

        [Fact]
        public void ChatsComeInPagesOfFifty()
        {
            Assert.True(SignIn("bob", "1001", "1234"));
            Assert.True(Player.RunUntil(() => chatsChanged.Count > 0, 10f));
            // Each call blocks until the chat is created, so the 50 chats exist before the
            // refresh.
            for (int i = 0; i < 50; i++)
            {
                Call<IBusinessChat>((ok, fail) => Community.CreateGroupChat("Room " + i, "", new IUser[] { new UserInfo { Iri = CarolIri } }, "org-1", false, i, ok, fail));
            }
            // 50 new chats plus bob's 2 seeded ones make 52, one more page than a page of 50
            // holds; the log line shows the second request starting at 50.
            Assert.Equal(52, RetrieveChats().Count);
            Assert.True(Logged("[RetrieveChats][onCompleted] Get more data. From 50 size 50"));
        }

        [Fact]
        public void BeforeTheSignInCallsFailAsTheSdkWould()
        {
            // No one signs in here, so there is no FriendGraph session, and the call fails with an
            // SDK error whose code is NULL_FG_SESSION.
            ErrorResponse error = Assert.IsType<ErrorResponse>(Done((ok, fail) => Community.MuteChat(BobIri, 1, ok, fail)));
            Assert.Equal((ErrorResponse.ErrorType.SDK, "NULL_FG_SESSION"), (error.errorType, error.Code));
            // Without a session there are no chats, so nothing is unread.
            Assert.False(Community.HasUnreadChat());
        }
    }
}
