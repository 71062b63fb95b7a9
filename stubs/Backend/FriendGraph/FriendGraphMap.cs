// Stand-in for the FriendGraph servers: joins their routes and notification socket to the backend.
using System.Text.Json.Nodes;
using Backend.FriendGraph;
using Microsoft.AspNetCore.Builder;

namespace Backend
{
    public static partial class BackendServer
    {
        static partial void MapFriendGraph(WebApplication app, JsonNode seed)
        {
            new FriendGraphApi(app, new FriendGraphStore(seed), new FriendGraphHub()).Map();
        }
    }
}
