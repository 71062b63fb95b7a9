// Stand-in for the FriendGraph servers' data: accounts, users, orgs, relationships, chats, notes and friend groups, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Backend.FriendGraph
{
    /// <summary>A FriendGraph user: the profile and settings the client reads as UserStatus / UserRelationship.</summary>
    public class FgUser
    {
        public string AccountId;
        public string Iri;
        public string Name;
        public string PreferredUsername;
        public string Summary = "";
        public string Email = "";
        public string Title = "";
        public string Phone = "";
        public string DomainName = "";
        public string HeadIconDataUrl = "";
        public string SnapshotDataUrl = "";
        public string[] OrgIds = new string[0];
        public bool Isused = true;
        public bool UploadAccept;
        public bool Searchable = true;
        public bool ListFriend = true;
        public bool MessageNotification = true;
        public bool ShowOnlineLocation = true;
        public bool ShowOnlineStatus = true;
        public long CreateTime;
        public string OnlineStatus = "offline";
        public string OnlineLocation = "";
        public string OnlineLocationUrl = "";
        public string OnlineService = "";
        public HashSet<string> Friends = new HashSet<string>();
        public HashSet<string> SentRequests = new HashSet<string>();
        public HashSet<string> Favorites = new HashSet<string>();
        public Dictionary<string, string> NickNames = new Dictionary<string, string>();
        public HashSet<string> MutedChats = new HashSet<string>();
        public HashSet<string> HiddenChats = new HashSet<string>();
        public Dictionary<string, long> ClearedChats = new Dictionary<string, long>();
        public Dictionary<string, string> LastRead = new Dictionary<string, string>();
    }

    public class FgNote
    {
        public string Iri;
        public string Content;
        public long CreateTime;
        public string Sender;
        public string Receiver;
        public JsonArray Files = new JsonArray();
        public HashSet<string> ReadBy = new HashSet<string>();
    }

    public class FgChat
    {
        public string Iri;
        public string Type;
        public string Name = "";
        public string Summary = "";
        public string OrgId = "";
        public string Admin;
        public List<string> Members = new List<string>();
        public List<FgNote> Notes = new List<FgNote>();
    }

    public class FgFriendGroup
    {
        public string Id;
        public string Owner;
        public string Name;
        public List<string> Members = new List<string>();
    }

    /// <summary>A refused request: HTTP status and the server's error code (CSErrorCodes) and message.</summary>
    public class FgError : Exception
    {
        public FgError(int status, string code, string msg) : base(msg)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }

        public string Code { get; }
    }

    public partial class FriendGraphStore
    {
        public const string IriRoot = "https://friends-api.example/";
        public const string Private = "private";
        public const string Group = "group";

        public readonly object Lock = new object();
        public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
        public readonly Dictionary<string, FgUser> Users = new Dictionary<string, FgUser>();
        public readonly List<FgChat> Chats = new List<FgChat>();
        public readonly List<FgFriendGroup> FriendGroups = new List<FgFriendGroup>();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, (string Email, string Password)> Registrations = new Dictionary<string, (string, string)>();
        private long _clock = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>Where the file host serves the pictures that users' data names by a relative path (set once the server runs).</summary>
        public string FilesUrl = "";

        /// <summary>A picture's address as clients fetch it: a relative path is one of the file host's files.</summary>
        public string FileUrl(string path)
        {
            return path == "" || path.Contains("://") ? path : FilesUrl + path;
        }

        public FriendGraphStore(JsonNode seed)
        {
            foreach (JsonNode account in seed?["accounts"]?.AsArray() ?? new JsonArray())
            {
                Accounts[(string)account["accountId"]] = (string)account["authKey"];
            }
            foreach (JsonNode user in seed?["users"]?.AsArray() ?? new JsonArray())
            {
                FgUser created = AddUser((string)user["accountId"], (string)user["name"], (string)user["preferredUsername"]);
                created.Summary = (string)user["summary"] ?? "";
                created.Email = (string)user["email"] ?? "";
                created.Title = (string)user["title"] ?? "";
                created.OrgIds = user["orgIds"]?.AsArray().Select(id => (string)id).ToArray() ?? new string[0];
                created.HeadIconDataUrl = (string)user["headIconDataUrl"] ?? "";
                created.SnapshotDataUrl = (string)user["snapshotDataUrl"] ?? "";
                created.OnlineStatus = (string)user["onlineStatus"] ?? created.OnlineStatus;
                created.OnlineLocation = (string)user["onlineLocation"] ?? "";
            }
            foreach (JsonNode pair in seed?["friends"]?.AsArray() ?? new JsonArray())
            {
                FgUser a = Users[(string)pair[0]];
                FgUser b = Users[(string)pair[1]];
                a.Friends.Add(b.AccountId);
                b.Friends.Add(a.AccountId);
            }
            foreach (JsonNode chat in seed?["chats"]?.AsArray() ?? new JsonArray())
            {
                List<string> members = chat["members"].AsArray().Select(id => (string)id).ToList();
                FgChat created = (string)chat["type"] == Group
                    ? CreateGroup(members[0], (string)chat["name"], (string)chat["summary"] ?? "", (string)chat["orgId"] ?? "", members.Skip(1))
                    : PrivateChat(members[0], members[1]);
                foreach (JsonNode note in chat["notes"]?.AsArray() ?? new JsonArray())
                {
                    AddNote(created, (string)note["sender"], (string)note["content"], new JsonArray());
                }
            }
        }

        public long Now()
        {
            return ++_clock;
        }

        public FgUser AddUser(string accountId, string name, string preferredUsername)
        {
            FgUser user = new FgUser
            {
                AccountId = accountId,
                Iri = IriRoot + "users/" + accountId,
                Name = name,
                PreferredUsername = preferredUsername,
                CreateTime = Now()
            };
            Users[accountId] = user;
            return user;
        }

        /// <summary>The account the request's auth headers prove; 401 when the id is unknown or the key differs.</summary>
        public string Authenticate(string accountId, string authKey, bool keyRequired = true)
        {
            if (string.IsNullOrEmpty(accountId) || !Accounts.TryGetValue(accountId, out string key) || (keyRequired || authKey != null) && key != authKey)
            {
                throw new FgError(401, "401", "Invalid auth key");
            }
            return accountId;
        }

        public FgUser User(string accountId)
        {
            if (!Users.TryGetValue(accountId, out FgUser user))
            {
                throw new FgError(404, "40007", "user not found");
            }
            return user;
        }

        public FgUser UserByIri(string iri)
        {
            FgUser user = Users.Values.FirstOrDefault(u => u.Iri == iri);
            if (user == null)
            {
                throw new FgError(400, "40008", "iri not found: " + iri);
            }
            return user;
        }

        public static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new FgError(400, "40004", "name is empty");
            }
        }

        public static void CheckPreferredUsername(string preferredUsername)
        {
            if (preferredUsername == null || !Regex.IsMatch(preferredUsername, "^[A-Za-z][A-Za-z0-9-]*$"))
            {
                throw new FgError(400, "40003", "preferredUsername must start with a letter and hold letters, digits and hyphens");
            }
        }

        public static void CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                throw new FgError(400, "40002", "email is empty or malformed");
            }
        }

        public static void CheckRange(int from, int size)
        {
            if (from < 0 || size <= 0)
            {
                throw new FgError(400, "40006", "from/size out of range");
            }
        }

        #region Chats and notes

        public FgChat PrivateChat(string a, string b)
        {
            FgChat chat = Chats.FirstOrDefault(c => c.Type == Private && c.Members.Contains(a) && c.Members.Contains(b));
            if (chat == null)
            {
                chat = new FgChat { Iri = IriRoot + "chats/" + Guid.NewGuid(), Type = Private, Members = { a, b } };
                Chats.Add(chat);
            }
            return chat;
        }

        public FgChat CreateGroup(string admin, string name, string summary, string orgId, IEnumerable<string> members)
        {
            CheckName(name);
            FgChat chat = new FgChat { Iri = IriRoot + "chats/" + Guid.NewGuid(), Type = Group, Name = name, Summary = summary ?? "", OrgId = orgId ?? "", Admin = admin };
            chat.Members.Add(admin);
            chat.Members.AddRange(members.Where(m => m != admin).Distinct());
            Chats.Add(chat);
            return chat;
        }

        /// <summary>
        /// The chat a target iri names for the viewer: a group chat by its iri (the viewer a member), or the private chat
        /// with the user of that iri.
        /// </summary>
        public FgChat ChatFor(string viewer, string targetIri)
        {
            FgChat group = Chats.FirstOrDefault(c => c.Type == Group && c.Iri == targetIri);
            if (group != null)
            {
                if (!group.Members.Contains(viewer))
                {
                    throw new FgError(403, "40301", "not a member of the group");
                }
                return group;
            }
            FgUser other = Users.Values.FirstOrDefault(u => u.Iri == targetIri);
            if (other == null)
            {
                throw new FgError(400, "40011", "chat not found: " + targetIri);
            }
            return PrivateChat(viewer, other.AccountId);
        }

        public FgChat GroupFor(string viewer, string groupIri)
        {
            FgChat chat = ChatFor(viewer, groupIri);
            if (chat.Type != Group)
            {
                throw new FgError(400, "40012", "not a group chat: " + groupIri);
            }
            return chat;
        }

        /// <summary>The iri the viewer names the chat by: the group's own, or the other member's for a private chat.</summary>
        public string TargetIri(FgChat chat, string viewer)
        {
            return chat.Type == Group ? chat.Iri : Users[chat.Members.First(m => m != viewer)].Iri;
        }

        public FgNote AddNote(FgChat chat, string sender, string content, JsonArray files)
        {
            if (content != null && content.Length > 190)
            {
                throw new FgError(400, "40023", "note longer than 190 characters");
            }
            FgNote note = new FgNote
            {
                Iri = IriRoot + "notes/" + Guid.NewGuid(),
                Content = content ?? "",
                CreateTime = Now(),
                Sender = sender,
                Receiver = chat.Type == Private ? chat.Members.First(m => m != sender) : null,
                Files = files
            };
            note.ReadBy.Add(sender);
            chat.Notes.Add(note);
            foreach (string member in chat.Members)
            {
                Users[member].HiddenChats.Remove(chat.Iri);
            }
            return note;
        }

        /// <summary>The chat's notes the viewer sees (after the history they deleted), newest first.</summary>
        public List<FgNote> VisibleNotes(FgChat chat, string viewer)
        {
            long cleared = Users[viewer].ClearedChats.TryGetValue(chat.Iri, out long time) ? time : 0;
            return chat.Notes.Where(n => n.CreateTime > cleared).OrderByDescending(n => n.CreateTime).ToList();
        }

        public int UnreadCount(FgChat chat, string viewer)
        {
            return VisibleNotes(chat, viewer).Count(n => !n.ReadBy.Contains(viewer));
        }

        /// <summary>The viewer's chats with a note or a group, newest activity first, less hidden ones.</summary>
        public List<FgChat> ChatsOf(string viewer)
        {
            FgUser user = Users[viewer];
            return Chats.Where(c => c.Members.Contains(viewer) && !user.HiddenChats.Contains(c.Iri) && (c.Type == Group || c.Notes.Count > 0))
                .OrderByDescending(c => c.Notes.Count > 0 ? c.Notes.Max(n => n.CreateTime) : 0)
                .ToList();
        }

        #endregion
    }
}
