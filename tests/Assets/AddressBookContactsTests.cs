/*
 * More address book tests in the same test class, covering starting and editing chats, profiles,
 * contact rows, people around you and the panel's tabs. Session calls use callbacks, so Call wraps
 * each one and runs frames until it answers, and Fail turns any error answer into an exception.
 * ChatsOf asks another account's own session for its chats, which checks the backend's side of a
 * change made through the panel. Children lists the names of the active children under a path.
 * Toast waits for the panel's toast and returns its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.NORVATEC.UI.Panel.TALRATIX;
using Xunit;

namespace Tests.Assets
{
    /// <summary>AB5-AB11, AB13: group and private chats started from the address book, the profile, contact rows, people around you, the panel.</summary>
    public sealed partial class AddressBookTests
    {
        /// <summary>
        /// Path prefixes under Panel, used with Do, Text, IsActive and Children.
        /// </summary>
        private const string NewGroup = Panel + "NewGroupChat/Root/";
        private const string Friends = Panel + "ChatList/FriendList/";
        private const string People = Panel + "NewChat/PeopleAroundYou/";
        private const string Profile = Panel + "DetailArea/Profile/";
        /// <summary>
        /// Compared with the user IRI carried by a friend list update in AB8.
        /// </summary>
        private const string BobIri = "https://friends-api.example/users/acc-bob";

        /// <summary>Runs a session call until it answers.</summary>
        private static void Call(Action<Action> call)
        {
            bool done = false;
            call(() => done = true);
            Assert.True(Player.RunUntil(() => done, 10f), "no answer");
        }

        /// <summary>
        /// Matches the sessions' error callback shape and throws with the error's Msg, so a failed
        /// backend call stops the test instead of leaving it waiting.
        /// </summary>
        private static void Fail(FriendGraphSession session, long time, ErrorResponse error)
        {
            throw new Exception(error.Msg);
        }

        /// <summary>
        /// Reads the chat names as the given session sees them, which lets a test check membership
        /// on the backend rather than in the panel. names stays null only when there is no answer,
        /// and then Call's assert has already failed.
        /// </summary>
        private static List<string> ChatsOf(FriendGraphSession session)
        {
            List<string> names = null;
            Call(done => session.GetChats(0, 50, 1, (s, t, chats) => { names = chats.Data.Select(c => c.Name).ToList(); done(); }, Fail));
            return names;
        }

        private static List<string> Children(string path)
        {
            // Returns object names of active children in sibling order, e.g. "Online" for the one
            // status icon shown.
            return Player.FindPath(path).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();
        }

        private static string Toast()
        {
            // Waits up to 10 s for the toast to appear, then reads its text.
            Assert.True(Player.RunUntil(() => IsActive(Panel + "DetailArea/Toast"), 10f), "toast");
            return Text(Panel + "DetailArea/Toast/Text");
        }

        [Fact]
        public void AB5_ANewGroupChatIsNamedAfterItsMembersInThirtyCharactersAndOpens()
        {
            FriendGraphSession bob = Other("acc-bob");
            // The long display name makes the default group name reach the 30-character cut
            // checked below.
            Call(done => bob.PatchUserName("Bartholomew Longname-Smith", 1, (s, t, user) => done(), Fail));
            SignInAndOpen();

            Do("click " + Panel + "ChatList/NewGroupChat");
            Assert.Equal("2", Text(NewGroup + "Count"));
            Do("click " + NewGroup + "Items/Friend_bob/Unchecked", "click " + NewGroup + "Items/Friend_dave/Unchecked", "click " + NewGroup + "Next");
            Assert.True(Player.RunUntil(() => IsActive(Panel + "Dialogs/EditChatName"), 2f), "name dialog");
            // The default name joins the members' names with ", " and is cut at 30 characters: the
            // 26-character name plus ", " is 28, so only "Da" of the next name fits.
            Assert.Equal("Bartholomew Longname-Smith, Da", Find<TMP_InputField>(Panel + "Dialogs/EditChatName/Input").text);

            Do("type " + Panel + "Dialogs/EditChatName/Input Weekend", "click " + Panel + "Dialogs/EditChatName/Confirm");
            Assert.Equal("Group created", Toast());
            Assert.True(Player.RunUntil(() => Text(Chat + "Title") == "Weekend(3)", 10f), "the new chat opens");
            Assert.Contains("Weekend", ChatNames());
            // Dave's own session sees the chat, which shows the group was created on the backend
            // and not only in the panel.
            Assert.Contains("Weekend", ChatsOf(Other("acc-dave")));
        }

        [Fact]
        public void AB6_EditingAGroupsMembersRemovesTheUncheckedAndAddsTheChecked()
        {
            SignInAndOpen();
            OpenChat("Design", 2);
            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/EditMembers");
            // The editor opens with the group's three current members listed and their rows
            // already checked.
            Assert.Equal(3, Children(NewGroup + "Members").Count);
            Assert.True(IsActive(NewGroup + "Items/Friend_bob/Checked"));

            // Unchecking a current member and checking a new friend, then Next, applies both
            // changes at once.
            Do("click " + NewGroup + "Items/Friend_bob/Checked", "click " + NewGroup + "Items/Friend_dave/Unchecked", "click " + NewGroup + "Next");
            Assert.Equal("Members added", Toast());
            // Checked through the members' own sessions: the unchecked one has lost the chat and
            // the newly checked one has it.
            Assert.DoesNotContain("Design", ChatsOf(Other("acc-bob")));
            Assert.Contains("Design", ChatsOf(Other("acc-dave")));
        }

        [Fact]
        public void AB7_StartingAChatOpensTheExistingChatOrANewOne()
        {
            SignInAndOpen();
            Do("click " + Panel + "ChatList/NewChat");
            // New chat shows both the people-around-you list and the friend list.
            Assert.True(IsActive(People + "List") && IsActive(Friends + "Items/Friend_bob"));
            Do("click " + Friends + "Items/Friend_bob", "click " + Friends + "Next");
            // Choosing a friend who already has a chat opens that chat with its history, newest
            // note first.
            Assert.True(Player.RunUntil(() => Cells().Count == 4, 10f), "Bob's chat");
            Assert.Equal("Meeting at ten", Cells()[0]);

            Do("click " + Panel + "ChatList/NewChat", "click " + Friends + "Items/Friend_dave", "click " + Friends + "Next");
            // With no chat yet, the title is the friend's name alone, without the member count
            // groups show, and the conversation is empty.
            Assert.True(Player.RunUntil(() => Text(Chat + "Title") == "Dave", 10f), "a new chat with Dave");
            Assert.Empty(Cells());
            Do("click " + Chat + "Input/EditBox", "click " + Keys + "Alphabet/h", "click " + Keys + "Alphabet/i", "click " + Chat + "Input/Send");
            // The chat reaches the list only once its first note is sent.
            Assert.True(Player.RunUntil(() => ChatNames()[0] == "Dave", 10f), "Dave's chat on the list");
            Assert.Equal("hi", Cells()[0]);
            // Two cells: the sent note and the date line that goes with it.
            Assert.Equal(2, Cells().Count);
        }

        [Fact]
        public void AB8_TheProfileShowsTheUserTheirSnapshotStatusAndLocationAndFollowsThem()
        {
            List<FriendGraphFriendListUpdateItem> updates = new List<FriendGraphFriendListUpdateItem>();
            // Registered before the profile opens, so every friend list update raised during the
            // test is caught.
            EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(updates.Add);
            SignInAndOpen();
            OpenChat("Bob", 4);
            Do("click " + Chat + "Options", "click " + Chat + "PeopleOptions/Profile");
            Assert.True(Player.RunUntil(() => IsActive(Profile) && Text(Profile + "Status") == "Online", 10f), "Bob's profile");
            Assert.Equal(("Bob", "bob", "In Design Review"), (Text(Profile + "DisplayName"), Text(Profile + "PreferredName"), Text(Profile + "Location")));
            Texture2D snapshot = Find<Image>(Profile + "Avatar").sprite.texture;
            // The profile picture is the user's 512x1024 snapshot texture.
            Assert.Equal((512, 1024), (snapshot.width, snapshot.height));
            Assert.Equal(new[] { "Online" }, Children(Profile + "StatusIcon"));
            // Talk stays hidden for a user who is not online in the room; the next test shows when
            // it appears.
            Assert.False(IsActive(Profile + "Talk"));

            FriendGraphSession bob = Other("acc-bob");
            Call(done => bob.SetUserOnlineLocationAndStatus("", "offline", "", "vvh", 1, (s, t) => done(), Fail));
            // The profile follows the user: a status change made from that user's own session
            // updates it without reopening.
            Assert.True(Player.RunUntil(() => Text(Profile + "Status") == "Offline", 10f), "Bob goes offline");
            Assert.Equal(new[] { "Offline" }, Children(Profile + "StatusIcon"));

            updates.Clear();
            // Ending a private talk with that user makes the panel read the status again, which
            // the single update after Clear shows.
            EventBus.TriggerEvent(new PrivateTalkStopEvent("acc-bob"));
            Assert.True(Player.RunUntil(() => updates.Count == 1, 10f), "status read again");
            // targetUser is cast to IUser to read its Iri; the update carries the offline status
            // set above.
            Assert.Equal((BobIri, "offline"), (((IUser)updates[0].targetUser).Iri, updates[0].locationInfo.OnlineStatus));
            // An offline user's profile hides the location line.
            Assert.False(IsActive(Profile + "Location"));
        }

        [Fact]
        public void AB8_PrivateTalkIsOfferedForAUserOnlineInTheRoom()
        {
            string talkTo = null;
            EventBus.StartListeningEvent<PrivateTalkMenuEvent>(e => talkTo = e.userId);
            SignInAndOpen();
            // The signed-in account's own session, as created at sign-in, is fetched from the
            // manager and set online.
            FriendGraphSession alice = Singleton<FriendGraphManager>.Instance.GetSession("acc-alice");
            Call(done => alice.SetUserOnlineLocationAndStatus("", "online", "", "vvh", 1, (s, t) => done(), Fail));
            OpenChat("Design", 2);
            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/Details");
            Assert.Equal("Alice", Text(Panel + "DetailArea/UserList/Members/MemberItem(Clone)/Name"));
            Do("click " + Panel + "DetailArea/UserList/Members/MemberItem(Clone)");
            Assert.True(Player.RunUntil(() => IsActive(Profile + "Talk"), 10f), "talk button");
            Do("click " + Profile + "Talk");
            // Talk raises a private talk menu event with the chosen member's account id.
            Assert.Equal("acc-alice", talkTo);
        }

        [Fact]
        public void AB9_ContactRowsShowTheUserAndHighlightAndRefreshTheirStatus()
        {
            SignInAndOpen();
            Do("click " + Panel + "ChatList/NewChat");
            string dave = Friends + "Items/Friend_dave/";
            // A contact row shows display name, preferred name, status message and location.
            Assert.Equal(("Dave", "dave", "The owner is busy", "At home"), (Text(dave + "Name"), Text(dave + "PreferredName"), Text(dave + "Status"), Text(dave + "Location")));
            Assert.True(IsActive(dave + "Friend"));
            // The head icon loads later; the ?. keeps a row without a sprite yet from throwing
            // while the wait runs.
            Assert.True(Player.RunUntil(() => Find<Image>(dave + "HeadIcon").sprite?.texture.width == 256, 10f), "head icon");

            AddressBookContactChooseItemController row = Find<AddressBookContactChooseItemController>(Friends + "Items/Friend_dave");
            // Passing "AV" highlights matches without regard to case while keeping the name's own
            // letters: "Dave" becomes "D<mark=#FAAF3F6A>av</mark>e".
            row.SetUser(VRMeeting.AddressBook.VRMeetingAddressBookDataManager.instance.FriendList.Find(u => u.PreferredUsername == "dave"), true, false, "AV");
            Assert.Equal(("D<mark=#FAAF3F6A>av</mark>e", "d<mark=#FAAF3F6A>av</mark>e"), (Text(dave + "Name"), Text(dave + "PreferredName")));

            // Asks for a refresh 3 s from now. The status is changed right after, and after 2 s of
            // play the row must still show the old status.
            row.RefreshUserOnlineAndLocation(3f);
            Call(done => Other("acc-dave").SetUserOnlineLocationAndStatus("inspace|Lobby|acc-u1", "online", "", "vvh", 1, (s, t) => done(), Fail));
            Player.Run(2f);
            Assert.Equal("The owner is busy", Text(dave + "Status"));
            Assert.True(Player.RunUntil(() => Text(dave + "Status") == "Online", 10f), "refreshed after 3 s");
            // The location string "inspace|Lobby|acc-u1" set above is shown as "In Lobby".
            Assert.Equal("In Lobby", Text(dave + "Location"));

            Do("click " + Friends + "Items/Friend_dave");
            // Clicking a contact row selects it and adds it to the single entry under Members.
            Assert.True(IsActive(dave + "Selected"));
            Assert.Single(Children(NewGroup + "Members"));
            Assert.False(IsActive(People + "List/Viewport/Content/leafers 0/Friend"));
        }

        [Fact]
        public void AB10_PeopleAroundYouCountsThemAndOnlyRowsInViewTakeHeadIconAndCollider()
        {
            SignInAndOpen();
            Do("click " + Panel + "ChatList/NewChat");
            string content = People + "List/Viewport/Content/";
            // A row counts as reachable when its BoxCollider is enabled, which the list allows
            // only for rows in view.
            Func<List<string>> reachable = () => Children(content).Where(row => Find<BoxCollider>(content + row).enabled).ToList();
            // Waits until all ten rows exist while fewer than ten are reachable, i.e. the list is
            // laid out and some rows are out of view.
            Assert.True(Player.RunUntil(() => Children(content).Count == 10 && reachable().Count < 10, 5f), "rows");
            Assert.Equal("People around you (10)", Text(People + "Title"));
            // Rows run from the highest number down, and only the five in view have colliders.
            Assert.Equal(new[] { "starky 9", "aqualine 8", "piceratops 7", "leafers 6", "duskpin 5" }, reachable());
            // a row in view shows its head icon, from the file host the sample's host setting names; a row out of view its default
            Func<string, int?> icon = row => Find<Image>(content + row + "/HeadIcon").sprite?.texture?.width;
            // A row in view gets its 256-pixel head icon; "leafers 0", out of view, keeps a
            // different icon.
            Assert.True(Player.RunUntil(() => icon("starky 9") == 256, 5f), "head icon");
            Assert.NotEqual(256, icon("leafers 0"));

            // Moving the scrollbar to 0 scrolls to the end of the list, which brings the other
            // five rows into view with their colliders.
            Do("scroll " + People + "List/Scrollbar 0");
            Assert.True(Player.RunUntil(() => reachable().Contains("leafers 0"), 2f), "scrolled to the end");
            Assert.Equal(new[] { "primosaur 4", "starky 3", "aqualine 2", "piceratops 1", "leafers 0" }, reachable());
        }

        [Fact]
        public void AB11_TabsChatPagesAndRightViewsSwitchAsTheUserClicks()
        {
            SignInAndOpen();
            // The panel opens on the chat tab: title "Chats", the active variant of the chat tab
            // shown and its inactive variant hidden.
            Assert.Equal(("Chats", true, false), (Text(Panel + "TopBar/Title"), IsActive(Panel + "TopBar/ChatTabActive"), IsActive(Panel + "TopBar/ChatTab")));
            // Read from static members of the panel controller, so the view state holds for the
            // panel as a whole rather than for one instance.
            Assert.Equal(NORVATECPanelAddressBookController.ActiveRightView.ChatEmpty, NORVATECPanelAddressBookController.CurrentActiveRightView);
            // AB13: the panel holds the multiple-invite controller (empty in the first commit) that its chat list names
            Assert.NotNull(Find<AddressBookMultipleInviteController>("AddressBook(Clone)"));

            Do("click " + Panel + "TopBar/SearchTab");
            // The search tab hides the chat list and shows the Empty detail view.
            Assert.Equal(("Search", true, false), (Text(Panel + "TopBar/Title"), IsActive(Panel + "TopBar/SearchTabActive"), IsActive(Panel + "ChatList/List")));
            Assert.True(IsActive(Panel + "DetailArea/Empty"));
            Assert.Equal(NORVATECPanelAddressBookController.ActiveTab.Search, NORVATECPanelAddressBookController.CurrentActiveTab);

            Do("click " + Panel + "TopBar/ChatTab", "click " + Panel + "ChatList/NewChat");
            // New chat shows a Back button and the people-around-you list in place of the chat
            // list.
            Assert.Equal((true, true, false), (IsActive(Panel + "NewChat/Back"), IsActive(People + "List"), IsActive(Panel + "ChatList/List")));
            Do("click " + Panel + "NewChat/Back");
            Assert.False(IsActive(Panel + "NewChat/Back") || IsActive(People + "List"));

            // Clicking the active chat tab brings the chat list back, so a chat row can be
            // clicked.
            Do("click " + Panel + "TopBar/ChatTabActive");
            OpenChat("Bob", 4);
            // Opening a chat switches the right side to the RsrChat view.
            Assert.Equal(NORVATECPanelAddressBookController.ActiveRightView.RsrChat, NORVATECPanelAddressBookController.CurrentActiveRightView);
        }
    }
}
