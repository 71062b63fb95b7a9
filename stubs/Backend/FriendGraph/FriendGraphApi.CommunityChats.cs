// Stand-in for the FriendGraph community chat routes: notes, reading, hiding, muted list, searches and file upload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend.FriendGraph
{
    public partial class FriendGraphApi
    {
        private void MapCommunityChats()
        {
            Post(Community + "/chat/get", request => Store.ChatJson(request.Account, Store.ChatFor(request.Account, request.Str("targetActorIri"))));
            Post(Community + "/chat/note", request => CreateNote(request, request.Str("content"), new JsonArray()));
            Post(Community + "/chat/note/file", request =>
            {
                JsonArray files = new JsonArray();
                foreach (JsonNode file in request.Body?["files"]?.AsArray() ?? new JsonArray())
                {
                    string key = (string)file["fileKey"];
                    if (key == null || !Store.Files.ContainsKey(key))
                    {
                        throw new FgError(400, "40011", "file not uploaded: " + key);
                    }
                    files.Add(new JsonObject { ["name"] = (string)file["name"], ["type"] = (string)file["type"], ["url"] = Community + "/file/" + Uri.EscapeDataString(key) });
                }
                return CreateNote(request, "", files);
            });
            Post(Community + "/chat/notes/read", request =>
            {
                FgChat chat = Store.ChatFor(request.Account, request.Str("targetActorIri"));
                FgNote upTo = chat.Notes.FirstOrDefault(n => n.Iri == request.Str("noteIri")) ?? throw new FgError(400, "40011", "note not found");
                foreach (IGrouping<string, FgNote> bySender in Store.VisibleNotes(chat, request.Account)
                    .Where(n => n.CreateTime <= upTo.CreateTime && n.ReadBy.Add(request.Account)).GroupBy(n => n.Sender))
                {
                    JsonArray read = new JsonArray(bySender.Select(n => (JsonNode)new JsonObject { ["noteIri"] = n.Iri, ["readNum"] = n.ReadBy.Count - 1 }).ToArray());
                    Hub.Notify(bySender.Key, FriendGraphHub.Notification, NoteReadNumUpdate,
                        new JsonObject { ["verb"] = "PATCH", ["targetActorIri"] = Store.TargetIri(chat, bySender.Key), ["note"] = read });
                }
                Store.Users[request.Account].LastRead[chat.Iri] = upTo.Iri;
                return null;
            });
            Post(Community + "/chat/hide", request =>
            {
                Store.Users[request.Account].HiddenChats.Add(Store.ChatFor(request.Account, request.Str("targetActorIri")).Iri);
                return null;
            });
            Get(Community + "/chats/muted", request =>
            {
                FgUser me = Store.Users[request.Account];
                var muted = Store.Chats.Where(c => c.Members.Contains(request.Account) && me.MutedChats.Contains(c.Iri));
                return FriendGraphStore.Page(muted, request.Int("from", 0), request.Int("size", 50), c => Store.ChatJson(request.Account, c));
            });
            Post(Community + "/chat/group/members/get", request =>
            {
                FgChat chat = Store.GroupFor(request.Account, request.Str("targetGroupIri"));
                return FriendGraphStore.Page(chat.Members.Select(m => Store.Users[m]), request.Int("from", 0), request.Int("size", 50), u => Store.UserJson(request.Account, u));
            });
            Post(Community + "/chats/search/group", request => SearchChats(request, (c, k) => c.Type == FriendGraphStore.Group && Holds(c.Name, k)));
            Post(Community + "/chats/search/private", request => SearchChats(request, (c, k) => c.Type == FriendGraphStore.Private && Holds(ChatName(c, request.Account), k)));
            Post(Community + "/chats/search/notes", request => SearchChats(request, (c, k) => Store.VisibleNotes(c, request.Account).Any(n => Holds(n.Content, k))));
            Post(Community + "/chats/search", request => SearchChats(request, (c, k) =>
                Holds(ChatName(c, request.Account), k) || Store.VisibleNotes(c, request.Account).Any(n => Holds(n.Content, k))));
            App.MapPut(Community + "/file/{fileKey}", async (HttpContext context, string fileKey) =>
            {
                MemoryStream data = new MemoryStream();
                await context.Request.Body.CopyToAsync(data);
                try
                {
                    lock (Store.Lock)
                    {
                        Store.Authenticate(context.Request.Headers["X-BRARIBEX-Account-Id"], context.Request.Headers["AuthKey"]);
                        Store.Files[fileKey] = data.ToArray();
                    }
                }
                catch (FgError error)
                {
                    context.Response.StatusCode = error.Status;
                    await context.Response.WriteAsync(new JsonObject { ["code"] = error.Code, ["msg"] = error.Message }.ToJsonString());
                    return;
                }
                await context.Response.WriteAsync("{}");
            });
        }

        private static bool Holds(string text, string keyword)
        {
            return text != null && text.Contains(keyword, StringComparison.OrdinalIgnoreCase);
        }

        private string ChatName(FgChat chat, string viewer)
        {
            return chat.Type == FriendGraphStore.Group ? chat.Name : Store.Users[chat.Members.First(m => m != viewer)].Name;
        }

        private JsonNode SearchChats(FgRequest request, Func<FgChat, string, bool> match)
        {
            string keyword = request.Str("keyword");
            if (string.IsNullOrEmpty(keyword))
            {
                throw new FgError(400, "40005", "keyword missing");
            }
            var chats = Store.ChatsOf(request.Account).Where(c => match(c, keyword));
            return FriendGraphStore.Page(chats, request.Int("from", 0), request.Int("size", 50), c => Store.ChatJson(request.Account, c));
        }

        /// <summary>
        /// Adds the requester's note to the chat; members hear of it (muted chats as muted notes), and those whose chat
        /// list it enters hear of that too.
        /// </summary>
        private JsonNode CreateNote(FgRequest request, string content, JsonArray files)
        {
            FgChat chat = Store.ChatFor(request.Account, request.Str("targetActorIri"));
            List<string> listed = chat.Members.Where(m => Store.ChatsOf(m).Contains(chat)).ToList();
            FgNote note = Store.AddNote(chat, request.Account, content, files);
            foreach (string member in chat.Members.Where(m => m != request.Account))
            {
                if (!listed.Contains(member))
                {
                    NotifyUsers(ChatListUpdate, "ADD", Store.Users[member], Store.Users[request.Account]);
                }
                int code = Store.Users[member].MutedChats.Contains(chat.Iri) ? MutedNoteUpdate : NoteUpdate;
                Hub.Notify(member, FriendGraphHub.Notification, code,
                    new JsonObject { ["verb"] = "ADD", ["targetActorIri"] = Store.TargetIri(chat, member), ["note"] = Store.NoteJson(member, note) });
            }
            return null;
        }
    }
}
