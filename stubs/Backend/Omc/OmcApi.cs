// Stand-in for the OMC admin console (api/v1: users, orgs, spaces, buildings, mail) and its metrics service (priv/v1 events).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        static partial void MapOmc(WebApplication app, JsonNode seed, JsonNode accounts)
        {
            new Omc.OmcApi((JsonObject)seed.DeepClone(), accounts).Map(app);
        }
    }
}

namespace Backend.Omc
{
    /// <summary>
    /// Answers from the seeded orgs, users, buildings and spaces, and keeps what it is sent (names, consents,
    /// usage events). api/v1 takes the signed-in account's AuthKey; priv/v1 takes a service token.
    /// </summary>
    public class OmcApi
    {
        private const string ApiBase = "/business/admin_console/api/v1/";
        private const string PrivBase = "/business/admin_console/priv/v1/";

        private readonly JsonObject data;
        private readonly Dictionary<string, string> accountsByKey = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<string, JsonNode, JsonNode>> api = new Dictionary<string, Func<string, JsonNode, JsonNode>>();
        private readonly Dictionary<string, Func<JsonNode, JsonNode>> events = new Dictionary<string, Func<JsonNode, JsonNode>>();

        public OmcApi(JsonObject seed, JsonNode accounts)
        {
            data = seed;
            foreach (JsonNode account in accounts.AsArray())
            {
                accountsByKey[(string)account["authKey"]] = (string)account["accountId"];
            }
            foreach (string list in new[] { "usageEvents", "aiUsageEvents" })
            {
                data[list] = new JsonArray();
            }

            api["user/me"] = (caller, body) => UserInfo(User(caller), true);
            api["user/update_name"] = (caller, body) => Ok(User(caller)["name"] = (string)body["name"]);
            api["user/spaces"] = (caller, body) => new JsonObject { ["spaces"] = Array(MemberOf("spaces", (string)body["acc_id"]).Select(SpaceBasic)) };
            api["user/buildings"] = (caller, body) => new JsonObject { ["buildings"] = Array(MemberOf("buildings", (string)body["acc_id"]).Select(BuildingBasic)) };
            api["user/is_space_member"] = (caller, body) => new JsonObject
            {
                ["is_member"] = Roles(Find((bool)body["is_building"] ? "buildings" : "spaces", (string)body["space_id"]), (string)body["acc_id"]) != null
            };
            api["user/info_bymail"] = (caller, body) => Members(u => (string)u["email"] == (string)body["email"]);
            api["user/info_byaccid"] = (caller, body) => Members(u => body["acc_id"].AsArray().Any(id => (string)id == (string)u["acc_id"]));
            api["user/agree_la"] = (caller, body) => Ok(User(caller)["agree_la"] = true);
            api["user/set_data_collect"] = (caller, body) => Ok(User(caller)["data_collect"] = body.DeepClone());
            api["user/get_data_collect"] = (caller, body) => User(caller)["data_collect"]?.DeepClone() ?? new JsonArray();
            api["user/send_mail"] = (caller, body) => Ok(body);
            api["user/send_mail_template"] = (caller, body) => Ok(body);
            api["org/info"] = (caller, body) => new JsonObject { ["info"] = new JsonObject { ["org_id"] = body["org_id"]?.DeepClone(), ["name"] = Find("orgs", (string)body["org_id"])["name"]?.DeepClone() } };
            api["org/members"] = (caller, body) => new JsonObject
            {
                ["org_members"] = Array(Users().Where(u => OrgRoles(u, (string)body["org_id"]) != null).Select(u => MemberBasic(u, OrgRoles(u, (string)body["org_id"]))))
            };
            api["org/member"] = (caller, body) => OrgMember((string)body["org_id"], (string)body["acc_id"]);
            api["org/ai_switch"] = (caller, body) => new JsonObject { ["type"] = (int)body["type"], ["switch"] = AiSwitch((string)body["org_id"], (int)body["type"]) };
            api["org/ai_usage"] = (caller, body) => body["type"] != null ? AiUsage(body, (int)body["type"]) : new JsonArray(AiUsage(body, 0), AiUsage(body, 1));
            api["space"] = api["space/info"] = (caller, body) => new JsonObject { ["space"] = WithOwners(SpaceBasic(Find("spaces", (string)body["space_id"])), Find("spaces", (string)body["space_id"])) };
            api["space/members"] = (caller, body) => new JsonObject { ["space_members"] = MembersOf(Find("spaces", (string)body["space_id"])) };
            api["space/set_guest_entry_time"] = (caller, body) => Ok(Find("spaces", (string)body["room_token"])["guest_entry_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            api["space/update_last_used"] = (caller, body) => Ok(Find("spaces", (string)body["room_token"])["last_used"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            api["building/info"] = (caller, body) => new JsonObject { ["building_info"] = WithOwners(BuildingBasic(Find("buildings", (string)body["building_id"])), Find("buildings", (string)body["building_id"])) };
            api["building/members"] = (caller, body) => new JsonObject { ["building_members"] = MembersOf(Find("buildings", (string)body["building_id"])) };

            events["event/usage"] = body => Keep("usageEvents", body, "used_time", e => (string)e["room_id"] == (string)body["room_id"] && (int)e["content_type"] == (int)body["content_type"]);
            events["event/enterroom"] = body => Ok(body);
            events["event/ai_usage"] = body => Keep("aiUsageEvents", body);
        }

        public void Map(WebApplication app)
        {
            app.MapPost(ApiBase + "{**path}", async (HttpContext context, string path) => Serve(await ReadBody(context), body =>
            {
                if (!accountsByKey.TryGetValue(context.Request.Headers["AuthKey"].ToString(), out string caller))
                {
                    throw new OmcError(401, "401", "Invalid auth key");
                }
                if (!api.TryGetValue(path.Trim('/'), out var handler))
                {
                    throw new OmcError(404, "404", "no route " + path);
                }
                return handler(caller, body);
            }));
            app.MapPost(PrivBase + "{**path}", async (HttpContext context, string path) => Serve(await ReadBody(context), body =>
            {
                if (!data["serviceTokens"].AsArray().Any(t => (string)t == context.Request.Headers["AuthKey"].ToString()))
                {
                    // The metrics service answers a wrong token with code 200 and this message; the client gives up on it.
                    throw new OmcError(401, "200", "Invalid auth key");
                }
                if (!events.TryGetValue(path.Trim('/'), out var handler))
                {
                    throw new OmcError(404, "404", "no route " + path);
                }
                return handler(body);
            }));
        }

        private IResult Serve(JsonNode body, Func<JsonNode, JsonNode> handler)
        {
            try
            {
                lock (data)
                {
                    return Results.Text(handler(body).ToJsonString(), "application/json");
                }
            }
            catch (OmcError error)
            {
                return Results.Json(new JsonObject { ["code"] = error.Code, ["msg"] = error.Message }, statusCode: error.Status);
            }
            catch (Exception error) when (error is System.Text.Json.JsonException || error is InvalidOperationException || error is NullReferenceException)
            {
                return Results.Json(new JsonObject { ["code"] = "400", ["msg"] = error.Message }, statusCode: 400);
            }
        }

        private static async Task<JsonNode> ReadBody(HttpContext context)
        {
            string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text);
        }

        private IEnumerable<JsonObject> Users() => data["users"].AsArray().Cast<JsonObject>();

        private JsonObject User(string accId)
        {
            return Users().FirstOrDefault(u => (string)u["acc_id"] == accId) ?? throw new OmcError(500, "500", "user not found");
        }

        private JsonObject Find(string list, string id)
        {
            string key = list == "orgs" ? "org_id" : list == "buildings" ? "building_id" : "space_id";
            return data[list].AsArray().Cast<JsonObject>().FirstOrDefault(o => (string)o[key] == id) ?? throw new OmcError(400, "400", list + " " + id + " not found");
        }

        private static JsonArray Array(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.ToArray());

        private static JsonObject Ok(JsonNode kept) => new JsonObject { ["code"] = "200", ["msg"] = "ok" };

        /// <summary>Keeps a sent record; for a summed field, answers with the total of the records that match the new one.</summary>
        private JsonObject Keep(string list, JsonNode body, string sumField = null, Func<JsonNode, bool> sameKind = null)
        {
            JsonObject kept = body.DeepClone().AsObject();
            data[list].AsArray().Add(kept);
            JsonObject result = Ok(kept);
            if (sumField != null)
            {
                result["total_" + sumField] = data[list].AsArray().Where(sameKind).Sum(e => (long)e[sumField]);
            }
            return result;
        }

        private static JsonArray Roles(JsonObject place, string accId)
        {
            JsonNode member = place["members"].AsArray().FirstOrDefault(m => (string)m["acc_id"] == accId);
            return member?["roles"]?.AsArray();
        }

        private static JsonArray OrgRoles(JsonObject user, string orgId)
        {
            return user["orgs"].AsArray().FirstOrDefault(o => (string)o["org_id"] == orgId)?["roles"]?.AsArray();
        }

        private IEnumerable<JsonObject> MemberOf(string list, string accId)
        {
            return data[list].AsArray().Cast<JsonObject>().Where(o => Roles(o, accId) != null);
        }

        private JsonObject UserInfo(JsonObject user, bool me)
        {
            JsonObject info = new JsonObject
            {
                ["acc_id"] = user["acc_id"]?.DeepClone(),
                ["name"] = user["name"]?.DeepClone(),
                ["email"] = user["email"]?.DeepClone(),
                ["org"] = Array(user["orgs"].AsArray().Select(o => new JsonObject
                {
                    ["org_id"] = o["org_id"]?.DeepClone(),
                    ["name"] = Find("orgs", (string)o["org_id"])["name"]?.DeepClone(),
                    ["roles"] = o["roles"]?.DeepClone()
                }))
            };
            if (me)
            {
                info["agree_la"] = (bool?)user["agree_la"] ?? false;
            }
            return info;
        }

        private JsonObject Members(Func<JsonObject, bool> match)
        {
            return new JsonObject { ["members"] = Array(Users().Where(match).Select(u => UserInfo(u, false))) };
        }

        private static JsonObject MemberBasic(JsonObject user, JsonArray roles)
        {
            return new JsonObject
            {
                ["acc_id"] = user["acc_id"]?.DeepClone(),
                ["name"] = user["name"]?.DeepClone(),
                ["email"] = user["email"]?.DeepClone(),
                ["headIconDataUrl"] = user["headIconDataUrl"]?.DeepClone(),
                ["roles"] = roles.DeepClone()
            };
        }

        private JsonArray MembersOf(JsonObject place)
        {
            return Array(place["members"].AsArray().Select(m => MemberBasic(User((string)m["acc_id"]), m["roles"].AsArray())));
        }

        private static JsonObject SpaceBasic(JsonObject space)
        {
            return new JsonObject { ["space_id"] = space["space_id"]?.DeepClone(), ["name"] = space["name"]?.DeepClone(), ["type"] = space["type"]?.DeepClone() };
        }

        private static JsonObject BuildingBasic(JsonObject building)
        {
            return new JsonObject { ["building_id"] = building["building_id"]?.DeepClone(), ["name"] = building["name"]?.DeepClone() };
        }

        /// <summary>A space or building with its owners (the members with an owner role), as space/info and building/info give it.</summary>
        private JsonObject WithOwners(JsonObject basic, JsonObject place)
        {
            basic["ownerList"] = Array(place["members"].AsArray().Where(m => m["roles"].AsArray().Any(r => ((string)r).EndsWith("_owner")))
                .Select(m => User((string)m["acc_id"])).Select(u => new JsonObject { ["acc_id"] = u["acc_id"]?.DeepClone(), ["name"] = u["name"]?.DeepClone(), ["email"] = u["email"]?.DeepClone() }));
            return basic;
        }

        private JsonObject OrgMember(string orgId, string accId)
        {
            JsonArray roles = OrgRoles(User(accId), orgId) ?? throw new OmcError(400, "400", accId + " is not a member of " + orgId);
            IEnumerable<JsonObject> buildings = MemberOf("buildings", accId).Where(b => (string)b["org_id"] == orgId);
            return new JsonObject { ["acc_id"] = accId, ["roles"] = roles.DeepClone(), ["buildings"] = Array(buildings.Select(BuildingBasic)) };
        }

        private int AiSwitch(string orgId, int type)
        {
            return (int)Find("orgs", orgId)["ai_switch"][type];
        }

        /// <summary>The feature's switch and its summed time (ms) in [start_ts, end_ts]; both 0 means all the time.</summary>
        private JsonObject AiUsage(JsonNode body, int type)
        {
            string orgId = (string)body["org_id"];
            long start = (long?)body["start_ts"] ?? 0;
            long end = (long?)body["end_ts"] ?? 0;
            long usage = data["aiUsageEvents"].AsArray()
                .Where(e => (string)e["org_id"] == orgId && (int)e["type"] == type)
                .Where(e => start == 0 && end == 0 || (long)e["start_ts"] >= start && (long)e["end_ts"] <= end)
                .Sum(e => (long)e["end_ts"] - (long)e["start_ts"]);
            return new JsonObject { ["type"] = type, ["switch"] = AiSwitch(orgId, type), ["usage"] = usage };
        }
    }

    /// <summary>A refused request: HTTP status, the code and the message of the body.</summary>
    public class OmcError : Exception
    {
        public OmcError(int status, string code, string msg) : base(msg)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }

        public string Code { get; }
    }
}
