/*
 * Chat tests of the address book. Each test gets a fresh friend backend, handed to the base scene,
 * then signs in and opens the panel by clicking through the control bars. It drives the UI by path
 * with Do and reads it back with Text and IsActive. The chat list and the conversation fill from
 * session callbacks, so every check that follows an action waits with Player.RunUntil rather than
 * reading at once. Other opens sessions for further accounts that write to the signed-in user, and
 * records them so Dispose can close them. ChatNames, Row and Cells read the list and the open
 * conversation from the active children of fixed paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonComponent;
using FriendGraph;
using TMPro;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.TelemetryEvents;
using Xunit;

namespace Tests.Assets
{
    /// <summary>AB1-AB4 (the contacts, AB5-AB11, in AddressBookContactsTests.cs): the address book's chats, driven through the start's scene over a backend of their own, signed in as Alice.</summary>
    public sealed partial class AddressBookTests : AssetsScene
    {
        /// <summary>
        /// Path prefixes for Do, Text and Player.FindPath. "(Clone)" is the name Unity gives an
        /// instantiated prefab, so these paths resolve only once the panel has been instantiated.
        /// </summary>
        private const string Panel = "AddressBook(Clone)/";
        private const string Chat = Panel + "DetailArea/RsrChat/";
        private const string Keys = "AssetsManagers/InRoomKeyboardMenu/KeyboardMenu/";
        /// <summary>
        /// User IRI of the signed-in account, the recipient that Send addresses when another
        /// session writes to her.
        /// </summary>
        private const string AliceIri = "https://friends-api.example/users/acc-alice";

        /// <summary>
        /// Kept so Dispose can dispose it last, after the base scene that was built on it.
        /// </summary>
        private readonly FriendGraphBackend backend;
        /// <summary>
        /// Accounts opened through Other, one entry per call; Dispose destroys each of these
        /// sessions in the manager so none outlives the test.
        /// </summary>
        private readonly List<string> sessions = new List<string>();

        /// <summary>
        /// xUnit calls this constructor for each test. It creates one backend and chains to the
        /// private constructor, so the same instance reaches both the base class and the field.
        /// </summary>
        public AddressBookTests() : this(new FriendGraphBackend())
        {
        }

        private AddressBookTests(FriendGraphBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Order matters: the other accounts' sessions are destroyed first, then the base scene,
        /// then the backend the scene was using.
        /// </summary>
        public override void Dispose()
        {
            foreach (string account in sessions)
            {
                Singleton<FriendGraphManager>.Instance.DestorySession(account);
            }
            base.Dispose();
            backend.Dispose();
        }

        /// <summary>Alice signs in at the login screen and opens the address book from the viewer control bar; waits for her two chats.</summary>
        private void SignInAndOpen()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/ViewerInRoomControlBar/Bar/AddressBook");
            // Waits up to 10 s, the second argument, for the two chat rows the backend gives the
            // signed-in account ("Design" and "Bob" in AB1). The list fills from a callback, so
            // the rows do not exist right after the click.
            Assert.True(Player.RunUntil(() => ChatNames().Count == 2, 10f), "chat rows");
        }

        /// <summary>Another user's session, to write to the signed-in user.</summary>
        private FriendGraphSession Other(string account)
        {
            sessions.Add(account);
            // The key is derived from the account name: "acc-bob" gives Substring(4) = "bob" and
            // so "key-bob". An account name shorter than four characters makes Substring throw.
            return Singleton<FriendGraphManager>.Instance.CreateSession(account, "key-" + account.Substring(4));
        }

        private static void Send(FriendGraphSession from, string toIri, string text)
        {
            // Blocks until the backend answers: the success callback sets done, and the failure
            // callback throws with the error's Msg. The assert fails if there is no answer within
            // 10 s.
            bool done = false;
            from.CreateNote(toIri, text, 1, (s, t) => done = true, (s, t, e) => throw new Exception(e.Msg));
            Assert.True(Player.RunUntil(() => done, 10f), "note sent");
        }

        /// <summary>The chat rows top to bottom: their names, and the path of each by name.</summary>
        private static List<string> ChatNames()
        {
            // Index 0 is the top chat, because Transform enumerates its children in sibling order.
            return Rows().Select(row => row.Find("Name").GetComponent<TMP_Text>().text).ToList();
        }

        private static IEnumerable<Transform> Rows()
        {
            // activeSelf looks only at the row's own flag, so hidden rows are left out even though
            // they stay under Items.
            return Player.FindPath(Panel + "ChatList/List/Items").Cast<Transform>().Where(row => row.gameObject.activeSelf);
        }

        private static string Row(string chatName)
        {
            // The path uses the row's object name, found through its label. First throws if no
            // active row shows that name, so callers must already have waited for that row.
            return Panel + "ChatList/List/Items/" + Rows().First(row => row.Find("Name").GetComponent<TMP_Text>().text == chatName).name;
        }

        /// <summary>The conversation's cells from the newest: a note's text, or a date line's date.</summary>
        private static List<string> Cells()
        {
            // A cell whose Note child is active gives the note's text. Any other active cell is
            // read as a date line and gets a "--" prefix, so a date line never equals a note with
            // the same text: a line showing D gives "--D".
            return Player.FindPath(Chat + "Messages/Content").Cast<Transform>().Where(cell => cell.gameObject.activeSelf)
                .Select(cell => cell.Find("Note").gameObject.activeSelf ? cell.Find("Note/Content").GetComponent<TMP_Text>().text : "--" + cell.Find("DateLine").GetComponent<TMP_Text>().text)
                .ToList();
        }

        private void OpenChat(string chatName, int cells)
        {
            Do("click " + Row(chatName));
            // The cells count includes date lines, e.g. OpenChat("Bob", 4) waits until four active
            // cells are shown.
            Assert.True(Player.RunUntil(() => Cells().Count == cells, 10f), "conversation cells");
        }

        [Fact]
        public void AB1_ChatListShowsTheChatsUnreadCountsAndMovesAChatUpOnANewNote()
        {
            SignInAndOpen();
            Assert.Equal(new[] { "Design", "Bob" }, ChatNames());
            // The other account's chat starts with one unread note; the "ping" sent below raises
            // it to 2.
            Assert.Equal("1", Text(Row("Bob") + "/Unread/Count"));
            Assert.True(IsActive(Row("Design") + "/Group"));
            Assert.True(Player.RunUntil(() => !IsActive(Panel + "ChatList/List/EmptyHistory"), 10f), "no empty history");

            // A note from another session while the panel is open must reorder the list, so the
            // test waits for "Bob" to reach index 0 instead of asserting at once.
            Send(Other("acc-bob"), AliceIri, "ping");
            Assert.True(Player.RunUntil(() => ChatNames()[0] == "Bob", 10f), "Bob's chat moves to the top");
            Assert.Equal(("ping", "2"), (Text(Row("Bob") + "/LastNote"), Text(Row("Bob") + "/Unread/Count")));

            // Five cells, one more than the four this chat shows in the other tests: the new
            // "ping" note.
            OpenChat("Bob", 5);
            // Opening the chat marks it read, which hides its Unread badge rather than showing a
            // count of zero.
            Assert.True(Player.RunUntil(() => !IsActive(Row("Bob") + "/Unread"), 10f), "read chat has no unread count");
        }

        [Fact]
        public void AB2_ConversationPagesBackFiftyNotesAndShowsLiveNotes()
        {
            FriendGraphSession bob = Other("acc-bob");
            // All 55 notes are sent before sign-in, so they arrive as history that has to be paged
            // rather than as live notes.
            for (int i = 1; i <= 55; i++)
            {
                Send(bob, AliceIri, "note " + i);
            }
            // The listeners are attached before sign-in, so events raised while the panel opens
            // are counted too.
            int reads = 0, telemetry = 0;
            EventBus.StartListeningEvent<AddressbookReadNoteCompleteEvent>(e => reads++);
            EventBus.StartListeningEvent<TelemetryReadChatMessageEvent>(e => telemetry++);
            SignInAndOpen();

            // The first page holds 50 cells, starting with the newest note "note 55"; the older
            // ones wait for the next page.
            OpenChat("Bob", 50);
            Assert.Equal("note 55", Cells()[0]);
            // Opening the chat raises exactly one read telemetry event, however many notes it
            // loads.
            Assert.Equal(1, telemetry);
            Assert.True(Player.RunUntil(() => reads > 0, 10f), "notes read");

            // A scrollbar value of 1 is the oldest end of this conversation (0 is the newest, as
            // the last assert shows); reaching it loads the next page.
            Do("scroll " + Chat + "Messages/Scrollbar 1");
            // 59 = the 55 sent notes plus the 4 cells the chat starts with.
            Assert.True(Player.RunUntil(() => Cells().Count == 59, 10f), "the next page");
            List<string> cells = Cells();
            // The two oldest cells are the seeded "Hi Bob" note and, below it, a date line
            // carrying today's date.
            Assert.Equal(("Hi Bob", "--" + DateTime.Now.ToString("MM/dd/yyyy")), (cells[57], cells[58]));

            Send(bob, AliceIri, "live");
            Assert.True(Player.RunUntil(() => Cells()[0] == "live", 10f), "live note at the head");

            // The bar is left halfway so the next step can show that opening another chat moves it
            // back to 0, the newest note.
            Do("scroll " + Chat + "Messages/Scrollbar 0.5");
            OpenChat("Design", 2);
            Assert.True(Player.RunUntil(() => Player.FindPath(Chat + "Messages/Scrollbar").GetComponent<Scrollbar>().value == 0f, 2f), "the latest note in view");
        }

        [Fact]
        public void AB3_ViewerKeysAndEnterSendTheMessageAndTheSendOptionIsKept()
        {
            int sent = 0;
            EventBus.StartListeningEvent<TelemetrySentChatMessageEvent>(e => sent++);
            SignInAndOpen();
            OpenChat("Bob", 4);

            // Clicking the edit box brings up the in-room keyboard. Enter sends here because
            // sending by Enter is the setting until the ClickSend option below turns it off.
            Do("click " + Chat + "Input/EditBox", "click " + Keys + "Alphabet/h", "click " + Keys + "Alphabet/i", "click " + Keys + "Enter");
            Assert.True(Player.RunUntil(() => Cells()[0] == "hi", 10f), "sent note in the conversation");
            Assert.Equal(1, sent);

            Do("click " + Chat + "Input/MessageOption", "click " + Chat + "Input/MessageOptions/ClickSend");
            // Choosing ClickSend is stored in the settings, not only shown, and the options menu
            // closes after the choice.
            Assert.False(NORVATECSettingsUtils.IsChatMessageSendByEnter());
            Assert.False(IsActive(Chat + "Input/MessageOptions"));
        }

        [Fact]
        public void AB3_InVrTheKeyboardTextAndEmojisAreWhatSendSends()
        {
            // Writes the private isNonVRMode field by reflection to put the viewer in VR mode. If
            // the field is renamed, GetField returns null and SetValue throws.
            typeof(VRSystem).GetField("isNonVRMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(VRSystem.instance, false);
            SignInAndOpen();
            OpenChat("Bob", 4);

            Do("click " + Chat + "Input/EditBox", "click " + Keys + "Alphabet/o", "click " + Keys + "Alphabet/k", "click " + Keys + "Enter");
            // In VR mode Enter hides the keyboard and leaves "ok" in the box instead of sending
            // it, as the edit-box text checked next shows.
            Assert.False(IsActive(Keys));
            Do("click " + Chat + "Input/Emoji", "click " + Chat + "Input/EmojiMenu/ThumbsUp");
            Assert.Equal("ok👍", Text(Chat + "Input/EditBox/Text"));
            Do("click " + Chat + "Input/Send");
            Assert.True(Player.RunUntil(() => Cells()[0] == "ok👍", 10f), "sent note in the conversation");
        }

        [Fact]
        public void AB4_MuteAndUnmuteTheChat()
        {
            List<string> toasts = new List<string>();
            // Mute and unmute each raise their own callback event; both add to one list, so the
            // final count of 2 means one of each.
            EventBus.StartListeningEvent<FriendGraphChatMuteCallbackEvent>(e => toasts.Add(e.theMessage));
            EventBus.StartListeningEvent<FriendGraphChatUnmuteCallbackEvent>(e => toasts.Add(e.theMessage));
            SignInAndOpen();
            OpenChat("Bob", 4);

            Do("click " + Chat + "Options", "click " + Chat + "PeopleOptions/Mute");
            Assert.True(Player.RunUntil(() => IsActive(Row("Bob") + "/Muted"), 10f), "muted mark");
            Do("click " + Chat + "Options");
            // Reopening the options after muting shows the button's label switched to "Unmute".
            Assert.Equal("Unmute", Text(Chat + "PeopleOptions/Mute/Label"));
            Do("click " + Chat + "PeopleOptions/Mute");
            Assert.True(Player.RunUntil(() => !IsActive(Row("Bob") + "/Muted"), 10f), "unmuted");
            Assert.Equal(2, toasts.Count);
        }

        [Fact]
        public void AB4_RenameTheGroupSeeItsMembersAndInviteAFriend()
        {
            SignInAndOpen();
            OpenChat("Design", 2);

            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/EditName");
            // The rename dialog opens filled in with the chat's current name.
            Assert.Equal("Design", Find<TMP_InputField>(Panel + "Dialogs/EditChatName/Input").text);
            Do("type " + Panel + "Dialogs/EditChatName/Input Reviews", "click " + Panel + "Dialogs/EditChatName/Confirm");
            // The title is the name followed by the member count in parentheses, 3 members here.
            Assert.True(Player.RunUntil(() => Text(Chat + "Title") == "Reviews(3)", 10f), "renamed");
            Assert.Equal("Reviews", ChatNames()[0]);

            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/Details");
            Assert.Equal(("Reviews(3)", "3"), (Text(Panel + "DetailArea/UserList/Title"), Text(Panel + "DetailArea/UserList/MemberCount")));
            Do("click " + Panel + "DetailArea/UserList/AddUser");
            // The existing member is not offered in the invite list.
            Assert.False(IsActive(Panel + "DetailArea/EditUserList/Items/Friend_bob"));
            Do("click " + Panel + "DetailArea/EditUserList/Items/Friend_dave", "click " + Panel + "DetailArea/EditUserList/Confirm");
            Assert.True(Player.RunUntil(() => IsActive(Panel + "DetailArea/Toast"), 10f), "toast");
            Assert.Equal("Members added", Text(Panel + "DetailArea/Toast/Text"));
            // Adding one member takes the title's count from 3 to 4.
            Assert.True(Player.RunUntil(() => Text(Chat + "Title") == "Reviews(4)", 10f), "the new member counts");
            // Runs just over 2 s of play so the toast's display time has passed; it must then be
            // hidden.
            Player.Run(2.1f);
            Assert.False(IsActive(Panel + "DetailArea/Toast"));

            // a brace in the name is no format item
            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/EditName", "type " + Panel + "Dialogs/EditChatName/Input {Reviews}",
                "click " + Panel + "Dialogs/EditChatName/Confirm");
            Assert.True(Player.RunUntil(() => Text(Chat + "Title") == "{Reviews}(4)", 10f), "renamed with braces");
            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/Details");
            Assert.Equal("{Reviews}(4)", Text(Panel + "DetailArea/UserList/Title"));
        }

        [Fact]
        public void AB4_DeleteHistoryAndLeaveGroupTakeTheChatsOffTheList()
        {
            SignInAndOpen();
            OpenChat("Design", 2);
            // Leaving a group goes through a confirm dialog; only its Confirm takes the chat off
            // the list.
            Do("click " + Chat + "Options", "click " + Chat + "GroupOptions/Leave", "click " + Panel + "Dialogs/ConfirmDialog/Confirm");
            Assert.True(Player.RunUntil(() => ChatNames().SequenceEqual(new[] { "Bob" }), 10f), "left the group");

            OpenChat("Bob", 4);
            Do("click " + Chat + "Options", "click " + Chat + "PeopleOptions/Delete");
            // The confirm dialog's title names the chat that is about to be deleted.
            Assert.Contains("Bob", Text(Panel + "Dialogs/ConfirmDialog/Title"));
            Do("click " + Panel + "Dialogs/ConfirmDialog/Confirm");
            // With both chats gone, the list is empty and the right side shows its ChatEmpty view.
            Assert.True(Player.RunUntil(() => ChatNames().Count == 0 && IsActive(Panel + "DetailArea/ChatEmpty"), 10f), "history deleted");
            Assert.True(IsActive(Panel + "ChatList/List/EmptyHistory"));
        }
    }
}
