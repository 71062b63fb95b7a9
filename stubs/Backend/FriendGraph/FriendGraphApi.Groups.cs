// Stand-in for the FriendGraph community friend-group routes (/api/community/v1/friendGroup...), with their notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend.FriendGraph
{
    public partial class FriendGraphApi
    {
        private const int FriendGroupAdd = 1, FriendGroupRemove = 2;

        private void MapCommunityGroups()
        {
            Post(Community + "/friendGroup", request =>
            {
                FriendGraphStore.CheckName(request.Str("name"));
                FgFriendGroup group = new FgFriendGroup { Id = Guid.NewGuid().ToString(), Owner = request.Account, Name = request.Str("name") };
                group.Members.AddRange(request.Strs("memberIris").Select(iri => Store.UserByIri(iri).AccountId).Distinct());
                Store.FriendGroups.Add(group);
                return GroupInfo(request, group);
            });
            Post(Community + "/friendGroup/get", request => GroupInfo(request, FriendGroup(request)));
            Get(Community + "/friendGroups", request => FriendGraphStore.List(Store.FriendGroups.Where(g => g.Owner == request.Account), g => GroupJson(g)));
            Post(Community + "/friendGroup/members", request => ChangeGroupMembers(request, true));
            Delete(Community + "/friendGroup/members", request => ChangeGroupMembers(request, false));
            Patch(Community + "/friendGroup", request =>
            {
                FgFriendGroup group = FriendGroup(request);
                FriendGraphStore.CheckName(request.Str("name"));
                group.Name = request.Str("name");
                return GroupInfo(request, group);
            });
            Delete(Community + "/friendGroup", request =>
            {
                Store.FriendGroups.Remove(FriendGroup(request));
                return null;
            });
            Post(Community + "/friendGroups/search", request =>
            {
                string keyword = request.Str("keyword") ?? throw new FgError(400, "40005", "keyword missing");
                var found = Store.FriendGroups.Where(g => g.Owner == request.Account && g.Name.Contains(keyword, StringComparison.OrdinalIgnoreCase));
                return FriendGraphStore.List(found, g => GroupJson(g));
            });
            Post(Community + "/chats/group/sameMembers", request =>
            {
                IEnumerable<string> members = request.Str("categoryId") != null
                    ? FriendGroup(request).Members
                    : request.Strs("memberIris").Select(iri => Store.UserByIri(iri).AccountId);
                HashSet<string> wanted = new HashSet<string>(members) { request.Account };
                var chats = Store.Chats.Where(c => c.Type == FriendGraphStore.Group && c.Members.Contains(request.Account) && wanted.SetEquals(c.Members));
                return FriendGraphStore.List(chats, c => new JsonObject
                {
                    ["groupIri"] = c.Iri,
                    ["name"] = c.Name,
                    ["lastNoteCreateTime"] = c.Notes.Count > 0 ? c.Notes.Max(n => n.CreateTime) : 0
                });
            });
        }

        /// <summary>The requester's friend group named by categoryId.</summary>
        private FgFriendGroup FriendGroup(FgRequest request)
        {
            string id = request.Str("categoryId");
            return Store.FriendGroups.FirstOrDefault(g => g.Id == id && g.Owner == request.Account) ?? throw new FgError(400, "40011", "friend group not found: " + id);
        }

        private static JsonObject GroupJson(FgFriendGroup group)
        {
            return new JsonObject
            {
                ["categoryId"] = group.Id,
                ["name"] = group.Name,
                ["membersNum"] = group.Members.Count,
                ["members"] = new JsonArray(group.Members.Select(m => (JsonNode)(FriendGraphStore.IriRoot + "users/" + m)).ToArray())
            };
        }

        private JsonObject GroupInfo(FgRequest request, FgFriendGroup group)
        {
            JsonObject json = GroupJson(group);
            json["members"] = new JsonArray(group.Members.Where(Store.Users.ContainsKey).Select(m => (JsonNode)Store.UserJson(request.Account, Store.Users[m])).ToArray());
            return json;
        }

        private JsonNode ChangeGroupMembers(FgRequest request, bool add)
        {
            FgFriendGroup group = FriendGroup(request);
            JsonArray success = new JsonArray(), duplicate = new JsonArray(), fail = new JsonArray();
            foreach (string iri in request.Strs("memberIris"))
            {
                FgUser user = Store.Users.Values.FirstOrDefault(u => u.Iri == iri);
                if (user == null)
                {
                    fail.Add(iri);
                }
                else if (group.Members.Contains(user.AccountId) == add)
                {
                    duplicate.Add(iri);
                }
                else
                {
                    if (add)
                    {
                        group.Members.Add(user.AccountId);
                    }
                    else
                    {
                        group.Members.Remove(user.AccountId);
                    }
                    success.Add(iri);
                }
            }
            if (success.Count > 0)
            {
                Hub.Notify(request.Account, FriendGraphHub.FriendGroupNotification, add ? FriendGroupAdd : FriendGroupRemove,
                    new JsonObject { ["verb"] = add ? "ADD" : "REMOVE", ["categoryId"] = group.Id, ["members"] = success.DeepClone() });
            }
            return new JsonObject { ["duplicate"] = duplicate, ["fail"] = fail, ["success"] = success };
        }
    }
}
