/*
 * Tests the friend-graph manager and its business sessions against a shared backend fixture, using
 * account ids and keys. Callback-style calls are turned into a single value by Call, Fail and
 * Done. Each waits for whichever callback fires, receives the result or the error as an object,
 * and asserts which one arrived. The Alice property goes through CreateBusinessSession on every
 * read, which FG1 shows returns the existing session for an account. ErrorListener implements both
 * SDK error interfaces, so one object can be registered under either type.
 */
using System.Collections.Generic;
using System.Linq;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using Xunit;

namespace Tests.FriendGraph
{
    /// <summary>FG1-FG5: sessions, listener registry, user creation, business profile/org, business chats and notes.</summary>
    public class BusinessTests : FriendGraphScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// The IRIs the backend assigns to bob, carol and dave. Returned users and chat targets are
        /// compared against them.
        /// </summary>
        private const string BobIri = "https://friends-api.example/users/acc-bob";
        private const string CarolIri = "https://friends-api.example/users/acc-carol";
        private const string DaveIri = "https://friends-api.example/users/acc-dave";

        public BusinessTests(FriendGraphBackend backend) : base(backend)
        {
        }

        /// <summary>
        /// Inside the Tests.FriendGraph namespace a bare FriendGraph would resolve to that
        /// namespace, so the SDK's types are reached through global::.
        /// </summary>
        private sealed class ErrorListener : global::FriendGraph.ISDKErrorDelegate, global::FriendGraph.Business.ISDKErrorDelegate
        {
            public readonly List<ErrorResponseException> Errors = new List<ErrorResponseException>();

            public void OnSDKError(FriendGraphSession session, ErrorResponseException exception) => Errors.Add(exception);

            public void OnSDKError(BusinessFriendGraphSession session, ErrorResponseException exception) => Errors.Add(exception);
        }

        private static T Call<T>(System.Action<global::FriendGraph.Business.CompletedCallback<T>, global::FriendGraph.Business.FailedCallback> start)
        {
            // Success passes the result and failure passes the error to the same completion
            // action, so Wait yields whichever came first as an object.
            object result = Wait<object>(done => start((s, t, r) => done(r), (s, t, e) => done(e)));
            // Checking for an error before the cast turns a failed call into a clear assertion
            // failure rather than an invalid cast.
            Assert.IsNotType<ErrorResponse>(result);
            return (T)result;
        }

        private static ErrorResponse Fail<T>(System.Action<global::FriendGraph.Business.CompletedCallback<T>, global::FriendGraph.Business.FailedCallback> start)
        {
            object result = Wait<object>(done => start((s, t, r) => done(r), (s, t, e) => done(e)));
            return Assert.IsType<ErrorResponse>(result);
        }

        private static void Done(System.Action<global::FriendGraph.Business.CompletedCallback, global::FriendGraph.Business.FailedCallback> start)
        {
            // The success callback has no result, so true marks success. An error object compares
            // unequal and fails the assertion.
            object result = Wait<object>(done => start((s, t) => done(true), (s, t, e) => done(e)));
            Assert.Equal(true, result);
        }

        private BusinessFriendGraphSession Alice => Manager.CreateBusinessSession("acc-alice", "key-alice");

        [Fact]
        public void FG1_BusinessSessionsOpenFindAndClose()
        {
            BusinessFriendGraphSession session = Alice;
            Assert.True(Manager.HasBusinessFriendGraphSession("acc-alice"));
            Assert.Same(session, Manager.GetBusinessSession("acc-alice"));
            // Creating a session again for an account that already has one returns the same
            // instance.
            Assert.Same(session, Manager.CreateBusinessSession("acc-alice", "key-alice"));

            Manager.DestoryBusinessSession("acc-alice");
            Assert.False(Manager.HasBusinessFriendGraphSession("acc-alice"));
            // A destroyed session still answers, but only through the fail callback, with
            // SessionClose.
            ErrorResponse closed = Fail<IBusinessUserStatus>((ok, fail) => session.GetUser(1, ok, fail));
            Assert.Equal(SDKErrorCodes.SessionClose, closed.SDKErrorCode);
        }

        [Fact]
        public void FG1_UnknownAccountReachesTheErrorListeners()
        {
            ErrorListener listener = new ErrorListener();
            Manager.RegistSDKErrorDelegate(listener);
            // The listener is registered twice, once under each interface type, so both kinds of
            // SDK error reach it.
            Manager.RegistDelegate<global::FriendGraph.Business.ISDKErrorDelegate>(listener);

            Assert.Null(Manager.GetSession("nobody"));
            Assert.Null(Manager.GetBusinessSession("nobody"));
            Manager.DestoryBusinessSession("nobody");

            // Each of the three calls reports an invalid account id. Being registered under both
            // types can add more, hence the lower bound.
            Assert.True(listener.Errors.Count >= 3);
            Assert.All(listener.Errors, e => Assert.Equal(SDKErrorCodes.InvaidAccountID, e.ErrorResponse.SDKErrorCode));
        }

        [Fact]
        public void FG1_WrongKeyIsRefusedByTheServer()
        {
            BusinessFriendGraphSession session = Manager.CreateBusinessSession("acc-bob", "not-bob's-key");
            ErrorResponse error = Fail<IBusinessUserStatus>((ok, fail) => session.GetUser(1, ok, fail));
            Assert.Equal(ErrorResponse.ErrorType.BusinessEntity, error.errorType);
            Assert.Equal("401", error.Code);
        }

        [Fact]
        public void FG2_ListenersRegisterOncePerTypeAndUnregister()
        {
            ErrorListener first = new ErrorListener();
            ErrorListener second = new ErrorListener();
            Manager.RegistSDKErrorDelegate(first);
            // Registering the same object twice keeps one entry, so the list holds first then
            // second.
            Manager.RegistSDKErrorDelegate(first);
            Manager.RegistDelegate<global::FriendGraph.ISDKErrorDelegate>(second);
            Assert.Equal(new[] { first, second }, Manager.GetDelegates<global::FriendGraph.ISDKErrorDelegate>());
            // Registering under the base interface does not place a delegate under the business
            // interface.
            Assert.Empty(Manager.GetDelegates<global::FriendGraph.Business.ISDKErrorDelegate>());

            Manager.UnregistSDKErrorDelegate(first);
            // After first is unregistered, this failing lookup reaches second only.
            Manager.GetSession("nobody");
            Assert.Empty(first.Errors);
            Assert.Single(second.Errors);

            Manager.UnregistAllDelegate();
            Assert.Empty(Manager.GetDelegates<global::FriendGraph.ISDKErrorDelegate>());
        }

        [Fact]
        public void FG3_BusinessUserIsCreatedOncePerAccount()
        {
            object created = Wait<object>(done => Manager.CreateBusinessBRARIBEX_User("acc-erin", "key-erin", "Erin", "erin", "new here", 1,
                (s, t, user) => done(user), (s, t, e) => done(e)));
            IBusinessUserStatus erin = Assert.IsAssignableFrom<IBusinessUserStatus>(created);
            Assert.Equal("Erin", erin.Name);
            Assert.Equal("https://friends-api.example/users/acc-erin", erin.Iri);

            // A second create for the same account fails with instance_actor_already_exists_error
            // instead of returning the existing user.
            object again = Wait<object>(done => Manager.CreateBusinessBRARIBEX_User("acc-erin", "key-erin", "Erin", "erin", "", 2,
                (s, t, user) => done(user), (s, t, e) => done(e)));
            Assert.Equal(CSErrorCodes.instance_actor_already_exists_error, Assert.IsType<ErrorResponse>(again).CSErrorCodes);
        }

        [Fact]
        public void FG3_CommunityUsersByAccountAndByEmail()
        {
            object byAccount = Wait<object>(done => Manager.CreateBRARIBEX_User("acc-frank", "Frank", "frank", "", 1,
                (s, t, user) => done(user), (s, t, e) => done(e)));
            Assert.Equal("Frank", Assert.IsAssignableFrom<IUser>(byAccount).Name);

            object badName = Wait<object>(done => Manager.CreateUser("gina@example.com", "Gina", "secret", "9gina", "", 1,
                (s, t, user) => done(user), (s, t, e) => done(e)));
            // The preferred username 9gina is rejected, while gina in the next call is accepted.
            Assert.Equal(CSErrorCodes.preferred_username_error, Assert.IsType<ErrorResponse>(badName).CSErrorCodes);

            // This overload takes no callbacks and returns an awaitable, converted with AsTask.
            // RunUntil pumps the player until it completes.
            System.Threading.Tasks.Task<IUser> gina = Manager.CreateUser("gina@example.com", "Gina", "secret", "gina", "hello").AsTask();
            Assert.True(UnityEngine.StandIn.Player.RunUntil(() => gina.IsCompleted));
            Assert.Equal("gina", gina.Result.PreferredUsername);
        }

        [Fact]
        public void FG4_ProfileReadAndPatched()
        {
            BusinessFriendGraphSession dave = Manager.CreateBusinessSession("acc-dave", "key-dave");
            IBusinessUserStatus read = Call<IBusinessUserStatus>((ok, fail) => dave.GetUser(1, ok, fail));
            Assert.Equal(new[] { "org-2" }, read.OrgIds);

            IBusinessUserStatus patched = Call<IBusinessUserStatus>((ok, fail) => dave.PatchUser("David", "david@example.com", "on call", "Engineer", 2, ok, fail));
            Assert.Equal(("David", "david@example.com", "Engineer"), (patched.Name, patched.Email, patched.Title));
            // The summary set by the patch is read back through a separate GetUser, not taken from
            // the patch's reply.
            Assert.Equal("on call", Call<IBusinessUserStatus>((ok, fail) => dave.GetUser(3, ok, fail)).Summary);

            // Null fields are left out of the patch, but the malformed email alone fails it with
            // email_error.
            ErrorResponse badEmail = Fail<IBusinessUserStatus>((ok, fail) => dave.PatchUser(null, "not-an-email", null, null, 4, ok, fail));
            Assert.Equal(CSErrorCodes.email_error, badEmail.CSErrorCodes);
        }

        [Fact]
        public void FG4_OrgMembersArePagedAndLimitedToTheOrg()
        {
            BusinessFriendGraphSession carol = Manager.CreateBusinessSession("acc-carol", "key-carol");
            IBusinessUsers all = Call<IBusinessUsers>((ok, fail) => carol.GetOrgMembers("org-1", 0, 50, "talratix", 1, ok, fail));
            Assert.Equal(3, all.Total);
            // Starting at offset 1 with size 1 returns exactly the member at index 1 of the full
            // list, while Total still counts all three.
            IBusinessUsers second = Call<IBusinessUsers>((ok, fail) => carol.GetOrgMembers("org-1", 1, 1, "talratix", 2, ok, fail));
            Assert.Equal((1, 1, 3), (second.From, second.Size, second.Total));
            Assert.Equal(all.Data[1].Iri, Assert.Single(second.Data).Iri);

            BusinessFriendGraphSession alice = Alice;
            // alice is not a member of org-2, so the backend answers 403.
            Assert.Equal("403", Fail<IBusinessUsers>((ok, fail) => alice.GetOrgMembers("org-2", 0, 50, "talratix", 3, ok, fail)).Code);
        }

        [Fact]
        public void FG4_SettingsAndUsersInfo()
        {
            BusinessFriendGraphSession dave = Manager.CreateBusinessSession("acc-bob", "key-bob");
            Call<IBusinessUserStatus>((ok, fail) => dave.SetIsusedCommunityService(false, 1, ok, fail));
            Assert.False(Call<IBusinessUserStatus>((ok, fail) => dave.GetIsusedCommunityService(2, ok, fail)).IsUsed);
            Assert.False(Call<IBusinessUserStatus>((ok, fail) => dave.SetMessageNotification(false, 3, ok, fail)).MessageNotification);

            // The unknown ghost IRI is dropped from the answer, and the known users keep their
            // requested order.
            IUser[] users = { new UserInfo { Iri = CarolIri }, new UserInfo { Iri = "https://friends-api.example/users/ghost" }, new UserInfo { Iri = BobIri } };
            IBusinessUsers info = Call<IBusinessUsers>((ok, fail) => dave.GetUsersInfoList(users, "talratix", 4, ok, fail));
            Assert.Equal(new[] { CarolIri, BobIri }, info.Data.Select(u => u.Iri));
        }

        [Fact]
        public void FG5_ChatsAndNotePaging()
        {
            BusinessFriendGraphSession alice = Alice;
            IBusinessChats chats = Call<IBusinessChats>((ok, fail) => alice.GetChats(0, 10, 1, ok, fail));
            IBusinessChat withBob = chats.Data.Single(c => c.Type == ChatType.Private_Chat);
            Assert.Equal((BobIri, "Bob", 1), (withBob.TargetIri, withBob.Name, withBob.ReadStatus.UnreadCount));
            Assert.Equal("Meeting at ten", withBob.Note.Content);

            // Notes come newest first: offset 0 and size 2 return the two newest of three, and
            // Total stays 3.
            IBusinessNotes newest = Call<IBusinessNotes>((ok, fail) => alice.GetNotesWithIri(BobIri, 0, 2, 2, ok, fail));
            Assert.Equal(new[] { "Meeting at ten", "Hi Alice" }, newest.Data.Select(n => n.Content));
            Assert.Equal(3, newest.Total);
            string middle = newest.Data[1].Iri;
            // Relative to the middle note, the one before is the oldest and the one after is the
            // newest.
            Assert.Equal("Hi Bob", Call<IBusinessNotes>((ok, fail) => alice.GetNotesBeforeNote(BobIri, middle, 0, 10, 3, ok, fail)).Data.Single().Content);
            Assert.Equal("Meeting at ten", Call<IBusinessNotes>((ok, fail) => alice.GetNotesAfterNote(BobIri, middle, 0, 10, 4, ok, fail)).Data.Single().Content);
            Assert.Equal("Bob", newest.Data[1].Sender.Name);
        }

        [Fact]
        public void FG5_MuteDeleteHistoryAndUnknownChat()
        {
            BusinessFriendGraphSession carol = Manager.CreateBusinessSession("acc-carol", "key-carol");
            Done((ok, fail) => carol.MuteChat(DaveIri, 1, ok, fail));
            Done((ok, fail) => carol.UnmuteChat(DaveIri, 2, ok, fail));
            IBusinessChats chats = Call<IBusinessChats>((ok, fail) => carol.GetChats(0, 10, 3, ok, fail));
            string design = chats.Data.Single(c => c.Name == "Design").TargetIri;
            Assert.Equal(1, Call<IBusinessNotes>((ok, fail) => carol.GetNotesWithIri(design, 0, 10, 4, ok, fail)).Total);

            // Deleting the chat's notes empties its history, so Total drops from 1 to 0.
            Done((ok, fail) => carol.DeleteNotes(design, 5, ok, fail));
            Assert.Equal(0, Call<IBusinessNotes>((ok, fail) => carol.GetNotesWithIri(design, 0, 10, 6, ok, fail)).Total);

            // A chat IRI the backend does not know fails with iri_not_found_error.
            ErrorResponse unknown = Fail<IBusinessNotes>((ok, fail) => carol.GetNotesWithIri("https://friends-api.example/chats/none", 0, 10, 7, ok, fail));
            Assert.Equal(CSErrorCodes.iri_not_found_error, unknown.CSErrorCodes);
        }

        [Fact]
        public void FG5_GroupChatLifecycle()
        {
            BusinessFriendGraphSession dave = Manager.CreateBusinessSession("acc-dave", "key-dave");
            IUser[] carol = { new UserInfo { Iri = CarolIri } };
            IBusinessChat group = Call<IBusinessChat>((ok, fail) => dave.CreateGroupChat("Ops", "on call", carol, "org-2", false, 1, ok, fail));
            // The member total of 2 counts the creator together with the one invited member.
            Assert.Equal((ChatType.Group_Chat, 2), (group.Type, group.Member.Total));

            IUser[] more = { new UserInfo { Iri = CarolIri }, new UserInfo { Iri = BobIri }, new UserInfo { Iri = "https://friends-api.example/users/ghost" } };
            // Adding an existing member, a new one and an unknown IRI splits them into Duplicate,
            // Success and Fail.
            IGroupChatMemberResponse added = Call<IGroupChatMemberResponse>((ok, fail) => dave.AddGroupChatMembers(group.TargetIri, more, 2, ok, fail));
            Assert.Equal(new[] { BobIri }, added.Success);
            Assert.Equal(new[] { CarolIri }, added.Duplicate);
            Assert.Single(added.Fail);

            BusinessFriendGraphSession carolSession = Manager.CreateBusinessSession("acc-carol", "key-carol");
            Chat asChat = new Chat { TargetIri = group.TargetIri };
            // carol is a member but not the owner, so her patch is refused with
            // group_permission_error while dave's goes through.
            Assert.Equal(CSErrorCodes.group_permission_error, Fail<IBusinessChat>((ok, fail) => carolSession.PatchChat("Mine", "", asChat, 3, ok, fail)).CSErrorCodes);
            Assert.Equal("Ops team", Call<IBusinessChat>((ok, fail) => dave.PatchChat("Ops team", "24/7", asChat, 4, ok, fail)).Name);

            IUser[] bob = { new UserInfo { Iri = BobIri } };
            Assert.Equal(new[] { BobIri }, Call<IGroupChatMemberResponse>((ok, fail) => dave.RemoveFriendGroupMembers(group.TargetIri, bob, 5, ok, fail)).Success);
            Done((ok, fail) => carolSession.LeaveGroupChat(asChat, 6, ok, fail));
            IBusinessChats left = Call<IBusinessChats>((ok, fail) => dave.GetChats(0, 10, 7, ok, fail));
            // After bob is removed and carol leaves, only the creator remains, so the member total
            // is 1.
            Assert.Equal(1, left.Data.Single(c => c.TargetIri == group.TargetIri).Member.Total);
        }
    }
}
