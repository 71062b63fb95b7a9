// Stand-in for the FriendGraph chat and note routes that the business and community APIs share, with their notifications.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend.FriendGraph
{
    public partial class FriendGraphApi
    {
        // WSNotificationCode values of the client.
        private const int FriendList = 1, FriendReceiveRequest = 2, FriendSendRequest = 3, NoteUpdate = 4, GroupChatProfileUpdate = 5,
            GroupChatMemberUpdate = 6, GroupChatJoinOrLeave = 7, ChatListUpdate = 8, MutedNoteUpdate = 9, NoteReadNumUpdate = 10,
            OtherUserOnlineStatusUpdate = 11;

        private void MapChats(string api)
        {
            Get(api + "/chats", request => FriendGraphStore.Page(Store.ChatsOf(request.Account), request.Int("from", 0), request.Int("size", 50), c => Store.ChatJson(request.Account, c)));
            Post(api + "/chat/notes/get", request => Notes(request, (notes, target) => notes));
            Post(api + "/chat/notes/get/afterTargetNoteIri", request => Notes(request, (notes, target) => notes.Where(n => n.CreateTime > target.CreateTime)));
            Post(api + "/chat/notes/get/beforeTargetNoteIri", request => Notes(request, (notes, target) => notes.Where(n => n.CreateTime < target.CreateTime)));
            Post(api + "/chat/mute", request => Mute(request, true));
            Post(api + "/chat/unmute", request => Mute(request, false));
            Delete(api + "/chat/notes", request =>
            {
                FgChat chat = Store.ChatFor(request.Account, request.Str("targetActorIri"));
                Store.Users[request.Account].ClearedChats[chat.Iri] = Store.Now();
                return null;
            });
            Post(api + "/chat/group", request =>
            {
                List<string> members = request.Strs("memberIris").Select(iri => Store.UserByIri(iri).AccountId).ToList();
                FgChat chat = Store.CreateGroup(request.Account, request.Str("name"), request.Str("summary"), request.Str("orgId"), members);
                NotifyChat(chat, request.Account, GroupChatJoinOrLeave, "JOIN", new JsonObject { ["targetGroupIri"] = chat.Iri });
                return Store.ChatJson(request.Account, chat);
            });
            Patch(api + "/chat/group", request =>
            {
                FgChat chat = Store.GroupFor(request.Account, request.Str("targetGroupIri"));
                if (chat.Admin != request.Account)
                {
                    throw new FgError(403, "40301", "only the group's admin changes its name and summary");
                }
                if (request.Str("name") != null)
                {
                    FriendGraphStore.CheckName(request.Str("name"));
                }
                chat.Name = request.Str("name") ?? chat.Name;
                chat.Summary = request.Str("summary") ?? chat.Summary;
                NotifyChat(chat, request.Account, GroupChatProfileUpdate, "PATCH", new JsonObject { ["targetGroupIri"] = chat.Iri, ["name"] = chat.Name, ["summary"] = chat.Summary });
                return Store.ChatJson(request.Account, chat);
            });
            Post(api + "/chat/group/members", request => ChangeMembers(request, true));
            Delete(api + "/chat/group/members", request => ChangeMembers(request, false));
            Post(api + "/chat/group/members/leave", request =>
            {
                FgChat chat = Store.GroupFor(request.Account, request.Str("targetGroupIri"));
                chat.Members.Remove(request.Account);
                if (chat.Admin == request.Account)
                {
                    chat.Admin = chat.Members.FirstOrDefault();
                }
                NotifyChat(chat, request.Account, GroupChatJoinOrLeave, "LEAVE", new JsonObject { ["targetGroupIri"] = chat.Iri });
                return null;
            });
        }

        /// <summary>A page of the chat's notes (newest first) that the filter keeps around the target note.</summary>
        private JsonNode Notes(FgRequest request, System.Func<IEnumerable<FgNote>, FgNote, IEnumerable<FgNote>> filter)
        {
            FgChat chat = Store.ChatFor(request.Account, request.Str("targetActorIri"));
            List<FgNote> notes = Store.VisibleNotes(chat, request.Account);
            string targetNoteIri = request.Str("targetNoteIri");
            FgNote target = null;
            if (targetNoteIri != null)
            {
                target = chat.Notes.FirstOrDefault(n => n.Iri == targetNoteIri) ?? throw new FgError(400, "40011", "note not found: " + targetNoteIri);
            }
            return FriendGraphStore.Page(filter(notes, target), request.Int("from", 0), request.Int("size", 50), n => Store.NoteJson(request.Account, n));
        }

        private JsonNode Mute(FgRequest request, bool mute)
        {
            FgChat chat = Store.ChatFor(request.Account, request.Str("targetActorIri"));
            if (mute)
            {
                Store.Users[request.Account].MutedChats.Add(chat.Iri);
            }
            else
            {
                Store.Users[request.Account].MutedChats.Remove(chat.Iri);
            }
            return null;
        }

        /// <summary>Adds or removes group members: success, duplicate (already in / not in) and fail (unknown iri).</summary>
        private JsonNode ChangeMembers(FgRequest request, bool add)
        {
            FgChat chat = Store.GroupFor(request.Account, request.Str("targetGroupIri"));
            JsonArray success = new JsonArray(), duplicate = new JsonArray(), fail = new JsonArray();
            foreach (string iri in request.Strs("memberIris"))
            {
                FgUser user = Store.Users.Values.FirstOrDefault(u => u.Iri == iri);
                if (user == null)
                {
                    fail.Add(iri);
                }
                else if (chat.Members.Contains(user.AccountId) == add)
                {
                    duplicate.Add(iri);
                }
                else
                {
                    if (add)
                    {
                        chat.Members.Add(user.AccountId);
                    }
                    else
                    {
                        chat.Members.Remove(user.AccountId);
                        Hub.Notify(user.AccountId, FriendGraphHub.Notification, GroupChatJoinOrLeave, new JsonObject { ["verb"] = "LEAVE", ["targetGroupIri"] = chat.Iri });
                    }
                    success.Add(iri);
                }
            }
            if (success.Count > 0)
            {
                NotifyChat(chat, null, GroupChatMemberUpdate, add ? "ADD" : "REMOVE", new JsonObject { ["targetGroupIri"] = chat.Iri });
            }
            return new JsonObject { ["duplicate"] = duplicate, ["fail"] = fail, ["success"] = success };
        }

        /// <summary>Pushes a notification (with its verb) to the chat's members but one.</summary>
        private void NotifyChat(FgChat chat, string except, int code, string verb, JsonObject data)
        {
            data["verb"] = verb;
            foreach (string member in chat.Members.Where(m => m != except))
            {
                Hub.Notify(member, FriendGraphHub.Notification, code, data);
            }
        }
    }
}
