// Stand-in for the FriendGraph community REST API (/api/community/v1): users, friends, requests, groups and presence.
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
        private void MapCommunity()
        {
            MapCommunityUser();
            MapCommunityFriends();
            MapCommunityGroups();
            MapCommunityChats();
        }

        private void MapCommunityUser()
        {
            Post(Community + "/braribex/user", request => CreateUser(request), FgAuth.AccountId);
            Post(Community + "/user/register", request =>
            {
                string email = request.Str("email");
                FriendGraphStore.CheckEmail(email);
                if (Store.Registrations.Values.Any(r => r.Email == email))
                {
                    throw new FgError(400, "40022", "email already registered");
                }
                if (string.IsNullOrEmpty(request.Str("password")))
                {
                    throw new FgError(400, "40001", "password is empty");
                }
                request.Account = Guid.NewGuid().ToString();
                CreateUser(request);
                Store.Users[request.Account].Email = email;
                Store.Accounts[request.Account] = Guid.NewGuid().ToString("N");
                Store.Registrations[request.Account] = (email, request.Str("password"));
                return Me(request);
            }, FgAuth.None);
            Get(Community + "/user", Me);
            Patch(Community + "/user", request =>
            {
                FriendGraphStore.CheckName(request.Str("name"));
                Store.Users[request.Account].Name = request.Str("name");
                return Me(request);
            });
            Delete(Community + "/user", request =>
            {
                FgUser me = Store.Users[request.Account];
                foreach (FgUser user in Store.Users.Values)
                {
                    user.Friends.Remove(me.AccountId);
                    user.SentRequests.Remove(me.AccountId);
                    user.Favorites.Remove(me.AccountId);
                }
                Store.FriendGroups.RemoveAll(g => g.Owner == me.AccountId);
                Store.Users.Remove(me.AccountId);
                return null;
            });
            Get(Community + "/user/isused", Isused);
            Post(Community + "/user/isused", request =>
            {
                Store.Users[request.Account].Isused = request.Bool("isused") ?? throw new FgError(400, "40024", "isused missing");
                return Isused(request);
            });
            Post(Community + "/setting/message/notification", request => SetSetting(request, "messageNotification", (u, v) => u.MessageNotification = v));
            Post(Community + "/setting/listFriend", request => SetSetting(request, "listFriend", (u, v) => u.ListFriend = v));
            Post(Community + "/setting/searchable", request => SetSetting(request, "searchable", (u, v) => u.Searchable = v));
            Post(Community + "/setting/showOnlineLocation", request => SetSetting(request, "showOnlineLocation", (u, v) => u.ShowOnlineLocation = v));
            Post(Community + "/setting/showOnlineStatus", request => SetSetting(request, "showOnlineStatus", (u, v) => u.ShowOnlineStatus = v));
            Post(Community + "/setting/upload", request => SetSetting(request, "uploadAccept", (u, v) => u.UploadAccept = v));
            Post(Community + "/user/heartbeat", request =>
            {
                FgUser me = Store.Users[request.Account];
                if (me.OnlineStatus != "online")
                {
                    SetOnline(me, "online", me.OnlineLocation, me.OnlineLocationUrl, request.Str("service") ?? me.OnlineService);
                }
                return Me(request);
            });
            Post(Community + "/user/online", request =>
            {
                string status = request.Str("onlineStatus");
                if (status != "online" && status != "offline")
                {
                    throw new FgError(400, "40001", "onlineStatus is online or offline");
                }
                SetOnline(Store.Users[request.Account], status, request.Str("onlineLocation") ?? "", request.Str("onlineLocationUrl") ?? "", request.Str("service") ?? "");
                return null;
            });
            Post(Community + "/users/get", request => UsersByIris(request));
            Post(Community + "/users/relationships", request => UsersByIris(request));
            Post(Community + "/users/online/get", request => UsersByIris(request));
            Post(Community + "/user/profile", request =>
            {
                FgUser target = Store.UserByIri(request.Str("targetActorIri"));
                JsonObject profile = Store.UserJson(request.Account, target);
                profile["snapshotDataUrl"] = Store.FileUrl(target.SnapshotDataUrl);
                return profile;
            });
            Post(Community + "/users/search", request => SearchUsers(request, u => u.Searchable));
            Post(Community + "/users/search/unfriends", request => SearchUsers(request, u => u.Searchable && !IsFriend(request, u.AccountId)));
            Post(Community + "/users/search/sameLocation", request =>
            {
                FgUser me = Store.Users[request.Account];
                return SearchUsers(request, u => u.OnlineStatus == "online" && u.ShowOnlineLocation && me.OnlineLocation != "" && u.OnlineLocation == me.OnlineLocation);
            });
            Post(Community + "/users/search/online", request => SearchUsers(request, u => IsFriend(request, u.AccountId) && u.OnlineStatus == "online" && u.ShowOnlineStatus));
        }

        private JsonNode Isused(FgRequest request)
        {
            return new JsonObject { ["isused"] = Store.Users[request.Account].Isused, ["userId"] = request.Account };
        }

        /// <summary>Is the user a friend of the requesting account.</summary>
        private bool IsFriend(FgRequest request, string accountId)
        {
            return Store.Users[request.Account].Friends.Contains(accountId);
        }

        /// <summary>Sets the user's presence; they see it on their socket, their friends see what the user shows.</summary>
        private void SetOnline(FgUser user, string status, string location, string locationUrl, string service)
        {
            user.OnlineStatus = status;
            user.OnlineLocation = location;
            user.OnlineLocationUrl = locationUrl;
            user.OnlineService = service;
            Hub.Notify(user.AccountId, FriendGraphHub.UserNotification, 4, new JsonObject { ["verb"] = "PATCH", ["onlineStatus"] = status });
            if (!user.ShowOnlineStatus)
            {
                return;
            }
            JsonArray locations = user.ShowOnlineLocation && location != ""
                ? new JsonArray(new JsonObject { ["name"] = location, ["url"] = locationUrl, ["service"] = service })
                : new JsonArray();
            foreach (string friend in user.Friends)
            {
                Hub.Notify(friend, FriendGraphHub.Notification, OtherUserOnlineStatusUpdate,
                    new JsonObject { ["verb"] = "PATCH", ["targetActorIri"] = user.Iri, ["onlineStatus"] = status, ["locations"] = locations.DeepClone() });
            }
        }

        private static bool Matches(FgUser user, string keyword)
        {
            return string.IsNullOrEmpty(keyword)
                || user.Name.Contains(keyword, StringComparison.OrdinalIgnoreCase)
                || user.PreferredUsername.Contains(keyword, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A page of the other users that the filter keeps and whose name or ID holds the keyword.</summary>
        private JsonNode SearchUsers(FgRequest request, Func<FgUser, bool> filter, Func<FgUser, string, bool> match = null)
        {
            string keyword = request.Str("keyword");
            if (keyword == null)
            {
                throw new FgError(400, "40005", "keyword missing");
            }
            match = match ?? Matches;
            IEnumerable<FgUser> users = Store.Users.Values.Where(u => u.AccountId != request.Account && filter(u) && match(u, keyword)).OrderBy(u => u.Name);
            return FriendGraphStore.Page(users, request.Int("from", 0), request.Int("size", 50), u => Store.UserJson(request.Account, u));
        }

        private JsonNode UsersPage(FgRequest request, IEnumerable<string> accountIds)
        {
            IEnumerable<FgUser> users = accountIds.Where(Store.Users.ContainsKey).Select(id => Store.Users[id]).OrderBy(u => u.Name);
            return FriendGraphStore.Page(users, request.Int("from", 0), request.Int("size", 50), u => Store.UserJson(request.Account, u));
        }

        private IEnumerable<string> Received(string accountId)
        {
            return Store.Users.Values.Where(u => u.SentRequests.Contains(accountId)).Select(u => u.AccountId);
        }

        private void MapCommunityFriends()
        {
            Get(Community + "/friends", request => UsersPage(request, Store.Users[request.Account].Friends));
            Post(Community + "/friends/search", request => SearchUsers(request, u => IsFriend(request, u.AccountId)));
            Post(Community + "/friends/search/id", request => SearchUsers(request, u => IsFriend(request, u.AccountId),
                (u, keyword) => u.PreferredUsername.Contains(keyword, StringComparison.OrdinalIgnoreCase)));
            Delete(Community + "/friend", request =>
            {
                FgUser me = Store.Users[request.Account];
                FgUser other = Store.UserByIri(request.Str("targetActorIri"));
                if (!me.Friends.Remove(other.AccountId))
                {
                    throw new FgError(400, "40018", "not a friend");
                }
                other.Friends.Remove(me.AccountId);
                me.Favorites.Remove(other.AccountId);
                other.Favorites.Remove(me.AccountId);
                NotifyUsers(FriendList, "REMOVE", me, other);
                NotifyUsers(FriendList, "REMOVE", other, me);
                return null;
            });
            Post(Community + "/friend/request", request =>
            {
                FgUser me = Store.Users[request.Account];
                FgUser other = Store.UserByIri(request.Str("targetActorIri"));
                if (other == me)
                {
                    throw new FgError(400, "40009", "a request to oneself");
                }
                if (me.Friends.Contains(other.AccountId) || me.SentRequests.Contains(other.AccountId) || other.SentRequests.Contains(me.AccountId))
                {
                    throw new FgError(400, "40016", "already friends or requested");
                }
                me.SentRequests.Add(other.AccountId);
                NotifyUsers(FriendSendRequest, "ADD", me, other);
                NotifyUsers(FriendReceiveRequest, "ADD", other, me);
                return null;
            });
            Delete(Community + "/friend/request", request =>
            {
                FgUser me = Store.Users[request.Account];
                FgUser other = Store.UserByIri(request.Str("targetActorIri"));
                if (!me.SentRequests.Remove(other.AccountId))
                {
                    throw new FgError(400, "40016", "no request sent to this user");
                }
                NotifyUsers(FriendSendRequest, "REMOVE", me, other);
                NotifyUsers(FriendReceiveRequest, "REMOVE", other, me);
                return null;
            });
            Post(Community + "/friend/request/accept", request => Answer(request, true));
            Post(Community + "/friend/request/reject", request => Answer(request, false));
            Get(Community + "/friend/requests/received", request => UsersPage(request, Received(request.Account)));
            Get(Community + "/friend/requests/sent", request => UsersPage(request, Store.Users[request.Account].SentRequests));
            Post(Community + "/friend/requests/received/search", request => SearchUsers(request, u => u.SentRequests.Contains(request.Account)));
            Post(Community + "/friend/requests/sent/search", request => SearchUsers(request, u => Store.Users[request.Account].SentRequests.Contains(u.AccountId)));
            Post(Community + "/friend/favorite", request => Favorite(request, true));
            Delete(Community + "/friend/favorite", request => Favorite(request, false));
            Get(Community + "/friends/favorite", request => FriendGraphStore.List(Favorites(request), u => Store.UserJson(request.Account, u)));
            Post(Community + "/friends/favorite/search", request =>
            {
                string keyword = request.Str("keyword");
                string status = request.Str("onlineStatus");
                IEnumerable<FgUser> found = Favorites(request).Where(u => Matches(u, keyword) && (string.IsNullOrEmpty(status) || (u.ShowOnlineStatus ? u.OnlineStatus : "offline") == status));
                return FriendGraphStore.List(found, u => Store.UserJson(request.Account, u));
            });
            Patch(Community + "/friend/nickname", request =>
            {
                FgUser other = Store.UserByIri(request.Str("targetActorIri"));
                Store.Users[request.Account].NickNames[other.AccountId] = request.Str("nickName") ?? "";
                return Store.UserInfoJson(request.Account, other);
            });
            Post(Community + "/friends/mutual", request => FriendGraphStore.List(request.Strs("iris"), iri => Mutual(request, iri, false, 0, int.MaxValue)));
            Post(Community + "/friends/mutual/related", request =>
                FriendGraphStore.List(request.Strs("iris"), iri => Mutual(request, iri, true, request.Int("from", 0), request.Int("size", 50))));
        }

        /// <summary>Accepts (friends both ways) or rejects the request the user of targetActorIri sent.</summary>
        private JsonNode Answer(FgRequest request, bool accept)
        {
            FgUser me = Store.Users[request.Account];
            FgUser other = Store.UserByIri(request.Str("targetActorIri"));
            if (!other.SentRequests.Remove(me.AccountId))
            {
                throw new FgError(400, "40017", "no request received from this user");
            }
            NotifyUsers(FriendReceiveRequest, "REMOVE", me, other);
            NotifyUsers(FriendSendRequest, "REMOVE", other, me);
            if (accept)
            {
                me.Friends.Add(other.AccountId);
                other.Friends.Add(me.AccountId);
                NotifyUsers(FriendList, "ADD", me, other);
                NotifyUsers(FriendList, "ADD", other, me);
            }
            return null;
        }

        private JsonNode Favorite(FgRequest request, bool add)
        {
            FgUser me = Store.Users[request.Account];
            FgUser other = Store.UserByIri(request.Str("targetActorIri"));
            if (!me.Friends.Contains(other.AccountId))
            {
                throw new FgError(400, "40018", "only friends are favourites");
            }
            if (add)
            {
                me.Favorites.Add(other.AccountId);
            }
            else
            {
                me.Favorites.Remove(other.AccountId);
            }
            return null;
        }

        private IEnumerable<FgUser> Favorites(FgRequest request)
        {
            return Store.Users[request.Account].Favorites.Where(Store.Users.ContainsKey).Select(id => Store.Users[id]).OrderBy(u => u.Name);
        }

        /// <summary>
        /// The friends the requester shares with the user of the iri; with related, the user's other friends follow them.
        /// </summary>
        private JsonNode Mutual(FgRequest request, string iri, bool related, int from, int size)
        {
            FgUser me = Store.Users[request.Account];
            FgUser other = Store.UserByIri(iri);
            IEnumerable<FgUser> mutual = other.Friends.Where(me.Friends.Contains).Select(id => Store.Users[id]).OrderBy(u => u.Name);
            if (related)
            {
                mutual = mutual.Concat(other.Friends.Where(id => id != me.AccountId && !me.Friends.Contains(id)).Select(id => Store.Users[id]).OrderBy(u => u.Name));
            }
            JsonObject page = FriendGraphStore.Page(mutual, from, Math.Max(1, size), u => Store.UserJson(request.Account, u));
            page["userIri"] = iri;
            return page;
        }

        /// <summary>Pushes a users-list notification to the receiver about the users in the list.</summary>
        private void NotifyUsers(int code, string verb, FgUser receiver, params FgUser[] users)
        {
            Hub.Notify(receiver.AccountId, FriendGraphHub.Notification, code, new JsonObject
            {
                ["verb"] = verb,
                ["objectUserList"] = new JsonArray(users.Select(u => (JsonNode)Store.UserJson(receiver.AccountId, u)).ToArray())
            });
        }
    }
}
