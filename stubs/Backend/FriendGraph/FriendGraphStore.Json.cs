// Stand-in for the FriendGraph servers' JSON: the shapes the client's models read (UserStatus, Chat, Note, ranged lists).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend.FriendGraph
{
    public partial class FriendGraphStore
    {
        /// <summary>How the viewer stands to the user (FriendshipStatus values).</summary>
        public string Relationship(string viewer, FgUser user)
        {
            FgUser me = Users[viewer];
            if (me.Friends.Contains(user.AccountId))
            {
                return "friend";
            }
            if (me.SentRequests.Contains(user.AccountId))
            {
                return "sendRequest";
            }
            return user.SentRequests.Contains(viewer) ? "receiveRequest" : "none";
        }

        public JsonObject UserInfoJson(string viewer, FgUser user)
        {
            if (user == null)
            {
                return null;
            }
            return new JsonObject
            {
                ["name"] = user.Name,
                ["domainName"] = user.DomainName,
                ["preferredUsername"] = user.PreferredUsername,
                ["userIri"] = user.Iri,
                ["nickName"] = Users[viewer].NickNames.TryGetValue(user.AccountId, out string nick) ? nick : ""
            };
        }

        /// <summary>The user as the viewer sees them; online status and location only where the user shows them.</summary>
        public JsonObject UserJson(string viewer, FgUser user)
        {
            JsonObject json = UserInfoJson(viewer, user);
            bool self = viewer == user.AccountId;
            json["isused"] = user.Isused;
            json["uploadAccept"] = user.UploadAccept;
            json["searchable"] = user.Searchable;
            json["listFriend"] = user.ListFriend;
            json["messageNotification"] = user.MessageNotification;
            json["showOnlineLocation"] = user.ShowOnlineLocation;
            json["showOnlineStatus"] = user.ShowOnlineStatus;
            json["summary"] = user.Summary;
            json["phone"] = user.Phone;
            json["title"] = user.Title;
            json["email"] = user.Email;
            json["userId"] = user.AccountId;
            json["orgIds"] = new JsonArray(user.OrgIds.Select(id => (JsonNode)id).ToArray());
            json["createTime"] = user.CreateTime;
            json["headIconDataUrl"] = FileUrl(user.HeadIconDataUrl);
            json["status"] = self ? "none" : Relationship(viewer, user);
            json["onlineStatus"] = self || user.ShowOnlineStatus ? user.OnlineStatus : "offline";
            json["onlineLocation"] = self || user.ShowOnlineLocation ? user.OnlineLocation : "";
            json["onlineLocationUrl"] = self || user.ShowOnlineLocation ? user.OnlineLocationUrl : "";
            json["favorite"] = Users[viewer].Favorites.Contains(user.AccountId);
            return json;
        }

        public JsonObject NoteJson(string viewer, FgNote note)
        {
            if (note == null)
            {
                return null;
            }
            return new JsonObject
            {
                ["content"] = note.Content,
                ["noteIri"] = note.Iri,
                ["createTime"] = note.CreateTime,
                ["sender"] = UserInfoJson(viewer, Users[note.Sender]),
                ["receiver"] = note.Receiver == null ? null : UserInfoJson(viewer, Users[note.Receiver]),
                ["readNum"] = note.ReadBy.Count - 1,
                ["files"] = note.Files.DeepClone()
            };
        }

        public JsonObject ChatJson(string viewer, FgChat chat)
        {
            List<FgNote> notes = VisibleNotes(chat, viewer);
            FgNote last = notes.FirstOrDefault();
            JsonArray members = new JsonArray(chat.Members.Select(m => (JsonNode)UserJson(viewer, Users[m])).ToArray());
            return new JsonObject
            {
                ["member"] = new JsonObject { ["data"] = members, ["total"] = chat.Members.Count, ["from"] = 0, ["size"] = chat.Members.Count },
                ["name"] = chat.Type == Group ? chat.Name : Users[chat.Members.First(m => m != viewer)].Name,
                ["note"] = NoteJson(viewer, last),
                ["summary"] = chat.Summary,
                ["type"] = chat.Type,
                ["actorIri"] = TargetIri(chat, viewer),
                ["readStatus"] = new JsonObject { ["unreadCount"] = UnreadCount(chat, viewer), ["lastNoteIri"] = last?.Iri ?? "" }
            };
        }

        /// <summary>A ranged list { data, total, from, size }: the items from..from+size of all.</summary>
        public static JsonObject Page<T>(IEnumerable<T> all, int from, int size, System.Func<T, JsonNode> toJson)
        {
            CheckRange(from, size);
            List<T> list = all.ToList();
            return new JsonObject
            {
                ["data"] = new JsonArray(list.Skip(from).Take(size).Select(toJson).ToArray()),
                ["total"] = list.Count,
                ["from"] = from,
                ["size"] = size
            };
        }

        public static JsonObject List<T>(IEnumerable<T> all, System.Func<T, JsonNode> toJson)
        {
            return new JsonObject { ["data"] = new JsonArray(all.Select(toJson).ToArray()) };
        }
    }
}
