// Stand-in of the meeting web service (VrMeetingWebServiceHelper's routes under /webservice): a file per feature.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>Maps each feature's routes under /webservice over its part of the seed's "webService".</summary>
        static partial void MapWebService(WebApplication app, JsonNode seed)
        {
            MapDynamicSession(app, seed["dynamicSessions"]);
            MapAddressBookAvatars(app, seed["avatars"]);
            MapLogin(app, seed?["login"]);
            MapSharing(app);
            MapNotes(app, seed?["notes"]);
            MapContentRoomModels(app);
            MapOrgMeeting(app, seed.Root["omc"]);
            MapContentWindows(app);
            MapOrgDeepLink(app);
            MapHostControl(app, seed?["login"]);
            MapTelemetry(app);
            MapLogs(app);
            MapPersonalData(app);
        }
    }
}
