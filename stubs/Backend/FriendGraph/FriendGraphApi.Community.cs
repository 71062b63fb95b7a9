// Stand-in for the FriendGraph community REST API (/api/community/v1): users, friends, requests, groups and presence.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend.FriendGraph
{
    public partial class FriendGraphApi
    {
        private void MapCommunity()
        {
            Post(Community + "/braribex/user", request => CreateUser(request), FgAuth.AccountId);
            Post(Community + "/user/register", request =>
            {
                string email = request.Str("email");
                string password = request.Str("password");
                FriendGraphStore.CheckEmail(email);
                if (Store.Registrations.Values.Any(r => r.Email == email))
                {
                    throw new FgError(400, "40022", "email already registered");
                }
                if (string.IsNullOrEmpty(password))
                {
                    throw new FgError(400, "40001", "password is empty");
                }
                request.Account = Guid.NewGuid().ToString();
                CreateUser(request);
                Store.Users[request.Account].Email = email;
                Store.Accounts[request.Account] = Guid.NewGuid().ToString("N");
                Store.Registrations[request.Account] = (email, password);
                return Me(request);
            }, FgAuth.None);
        }
    }
}
