// Stand-in for the FriendGraph community-business REST API (/api/community-business/v1): user, org and settings routes.
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend.FriendGraph
{
    public partial class FriendGraphApi
    {
        private void MapBusiness()
        {
            Get(Business + "/user", Me);
            Patch(Business + "/user", request =>
            {
                FgUser user = Store.Users[request.Account];
                string name = request.Str("name");
                string email = request.Str("email");
                if (name != null)
                {
                    FriendGraphStore.CheckName(name);
                }
                if (!string.IsNullOrEmpty(email))
                {
                    FriendGraphStore.CheckEmail(email);
                }
                user.Name = name ?? user.Name;
                user.Email = email ?? user.Email;
                user.Summary = request.Str("summary") ?? user.Summary;
                user.Title = request.Str("title") ?? user.Title;
                return Me(request);
            });
            Post(Business + "/user", request =>
            {
                bool? isused = request.Bool("isused");
                if (isused == null)
                {
                    throw new FgError(400, "40024", "isused missing");
                }
                Store.Users[request.Account].Isused = isused.Value;
                return Me(request);
            });
            Post(Business + "/braribex/user", request => CreateUser(request), FgAuth.Account);
            Post(Business + "/org/members/get", request =>
            {
                string orgId = request.Str("orgId");
                if (!Store.Users[request.Account].OrgIds.Contains(orgId))
                {
                    throw new FgError(403, "403", "not a member of org " + orgId);
                }
                var members = Store.Users.Values.Where(u => u.OrgIds.Contains(orgId)).OrderBy(u => u.CreateTime);
                return FriendGraphStore.Page(members, request.Int("from", 0), request.Int("size", 50), u => Store.UserJson(request.Account, u));
            });
            Post(Business + "/users/get", request => UsersByIris(request));
            Post(Business + "/setting/message/notification", request => SetSetting(request, "messageNotification", (u, v) => u.MessageNotification = v));
        }

        /// <summary>Creates the authenticated account's user from the body; one user per account.</summary>
        private JsonNode CreateUser(FgRequest request)
        {
            if (Store.Users.ContainsKey(request.Account))
            {
                throw new FgError(400, "40022", "user already exists");
            }
            string name = request.Str("name");
            string preferredUsername = request.Str("preferredUsername");
            FriendGraphStore.CheckName(name);
            FriendGraphStore.CheckPreferredUsername(preferredUsername);
            FgUser user = Store.AddUser(request.Account, name, preferredUsername);
            user.Summary = request.Str("summary") ?? "";
            user.Searchable = request.Bool("searchable") ?? user.Searchable;
            user.ShowOnlineLocation = request.Bool("showOnlineLocation") ?? user.ShowOnlineLocation;
            user.ShowOnlineStatus = request.Bool("showOnlineStatus") ?? user.ShowOnlineStatus;
            user.ListFriend = request.Bool("listFriend") ?? user.ListFriend;
            user.UploadAccept = request.Bool("uploadAccept") ?? user.UploadAccept;
            user.MessageNotification = request.Bool("messageNotification") ?? user.MessageNotification;
            return Me(request);
        }

        /// <summary>The users of the iris in the body, in that order; unknown iris are left out.</summary>
        private JsonNode UsersByIris(FgRequest request)
        {
            var users = request.Strs("iris").Select(iri => Store.Users.Values.FirstOrDefault(u => u.Iri == iri)).Where(u => u != null).ToList();
            return FriendGraphStore.Page(users, 0, System.Math.Max(1, users.Count), u => Store.UserJson(request.Account, u));
        }

        private JsonNode SetSetting(FgRequest request, string name, System.Action<FgUser, bool> set)
        {
            bool? value = request.Bool(name);
            if (value == null)
            {
                throw new FgError(400, "40001", name + " missing");
            }
            set(Store.Users[request.Account], value.Value);
            return Me(request);
        }
    }
}
