/*
 * Runs the admin-console client against a backend shared by all tests in the class, with acc-alice
 * signed in to room 1001 before each test. Call and Fail start one callback-based client call,
 * block on Wait until either callback fires, then check whether an ErrorResponse came back. The
 * first test reads seeded accounts, organizations, buildings and space roles, and checks that a
 * name change and legal consent show up on the next read. The second sends usage and AI usage
 * records and reads back their sums. The third checks that refused calls end once and are not
 * retried.
 */
using System;
using System.Linq;
using CommonComponent;
using Tests.FriendGraph;
using VRMeeting;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;
using Xunit;
using static Tests.FriendGraph.FriendGraphScene;
using ErrorResponse = FriendGraph.ErrorResponse;

namespace Tests.Assets
{
    /// <summary>AB17-AB18: the OMC admin-console client and its usage telemetry, against the backend's OMC routes.</summary>
    public class OmcTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private readonly string backendUrl;

        public OmcTests(FriendGraphBackend backend) : base(backend)
        {
            backendUrl = backend.Url;
            // xUnit builds a new instance for each test, so every test starts signed in as alice.
            Assert.True(SignIn("alice", "1001", "1234"));
        }

        private static VRMeetingVFBOMCManager Omc => ManagerComponent<VRMeetingVFBOMCManager>.Instance;

        /// <summary>
        /// Both callbacks complete the same Wait with an object, so success and failure arrive
        /// through one path. The assertion fails the test if the failure callback fired; otherwise
        /// the result is cast to T, which throws if T does not match what the client delivered.
        /// </summary>
        private static T Call<T>(Action<TalratixOmcCompletedCallback<T>, TalratixOmcFailedCallback> start)
        {
            object result = Wait<object>(done => start(r => done(r), e => done(e)));
            Assert.IsNotType<ErrorResponse>(result);
            return (T)result;
        }

        /// <summary>
        /// The reverse of Call: the test fails if the success callback fired, and the ErrorResponse
        /// is returned so its code or message can be checked.
        /// </summary>
        private static ErrorResponse Fail<T>(Action<TalratixOmcCompletedCallback<T>, TalratixOmcFailedCallback> start)
        {
            object result = Wait<object>(done => start(r => done(r), e => done(e)));
            return Assert.IsType<ErrorResponse>(result);
        }

        [Fact]
        public void AB17_ReadsTheSeededOrgsAndKeepsWhatItSends()
        {
            // The host path is the backend URL followed by the admin-console API prefix, including
            // its trailing slash.
            Assert.Equal(backendUrl + "/business/admin_console/api/v1/", Omc.GetOMCHostPath());
            TalratixUserInfoMe me = Call<TalratixUserInfoMe>((ok, fail) => Omc.GetMe(ok, fail));
            Assert.Equal("acc-alice", me.acc_id);
            Assert.Equal(new[] { "org-1", "org-2" }, me.org.Select(o => o.org_id));

            // The write calls' responses are not inspected, and GetMe is called again because the
            // earlier me was read before these writes.
            Call<TalratixResponse>((ok, fail) => Omc.UpdateSelfName("Alice Lee", ok, fail));
            Call<TalratixResponse>((ok, fail) => Omc.SetUserAgreeLegal(ok, fail));
            me = Call<TalratixUserInfoMe>((ok, fail) => Omc.GetMe(ok, fail));
            Assert.Equal("Alice Lee", me.name);
            Assert.True(me.agree_la);

            TalratixUserBuildingInfos buildings = Call<TalratixUserBuildingInfos>((ok, fail) => Omc.GetUserBuildings("acc-alice", ok, fail));
            Assert.Equal(new[] { "bld-hq", "bld-annex" }, buildings.buildings.Select(b => b.building_id));
            // In org-2, alice's membership lists only bld-annex, although GetUserBuildings
            // returned both buildings.
            TalratixOrgMember member = Call<TalratixOrgMember>((ok, fail) => Omc.GetOrgMember("org-2", "acc-alice", ok, fail));
            Assert.Equal(new[] { "bld-annex" }, member.buildings.Select(b => b.building_id));
            TalratixSpaceMembers spaceMembers = Call<TalratixSpaceMembers>((ok, fail) => Omc.GetSpaceMembers("spc-lobby", ok, fail));
            Assert.Equal(new[] { "space_owner" }, spaceMembers.space_members.Single(m => m.acc_id == "acc-alice").roles);
            Assert.False(Call<TalratixUserIsSpaceMember>((ok, fail) => Omc.IsUserSpaceMember("acc-dave", "spc-lobby", false, ok, fail)).is_member);
            // The names come back in the same order as the ids passed in.
            TalratixUserInfos byId = Call<TalratixUserInfos>((ok, fail) => Omc.GetUserInfoByAccountId(new[] { "acc-bob", "acc-dave" }, ok, fail));
            Assert.Equal(new[] { "Bob", "Dave" }, byId.members.Select(m => m.name));
            Assert.Equal("Contoso", Call<TalratixOrgInfo>((ok, fail) => Omc.GetOrgInfo("org-2", ok, fail)).info.name);
        }

        [Fact]
        public void AB18_UsageEventsReachTheMetricsServiceWhichSumsThem()
        {
            // The stored value 1 is read back, and Single also asserts that exactly one setting
            // exists.
            Call<TalratixResponse>((ok, fail) => Omc.SetUserDataCollect(1, ok, fail));
            TalratixUserDataCollectSetting consent = Call<TalratixUserDataCollectSetting[]>((ok, fail) => Omc.GetUserDataCollect(ok, fail)).Single();
            // The consent read back is copied onto the local user so the usage sends below go out.
            VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking = true;
            VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = consent.value;
            Omc.SetServiceToken("svc-usage");

            // Each success callback must receive the used time that was passed in; a failure
            // completes with -1 and so fails the equality.
            foreach (long usedTime in new long[] { 30, 45 })
            {
                Assert.Equal(usedTime, Wait<long>(done => Omc.SendUsage("acc-alice", TelemetryContentCategory.WebVideo, FileType.Unknown, "spc-lobby",
                    VRHeadSetDevice.PurePc, usedTime, 1000, usedTime, done, (e, index) => done(-1))));
            }
            // The backend logs the running total: 30 + 45 = 75.
            Assert.True(Logged("\"total_used_time\":75"));
            Assert.Equal(7, Wait<long>(done => Omc.SendEnterRoom("acc-alice", "spc-lobby", 1000, 7, done, (e, index) => done(-1))));

            // AI usage spans 1000 to 4000, so the query for type 0 reports 3000 (4000 - 1000) with
            // switch 1.
            Assert.True(Wait<bool>(done => Omc.SendAIUsage("acc-alice", "spc-lobby", "org-1", 0, 1000, 4000, () => done(true), e => done(false))));
            QueryAIUsageResponse caption = Call<QueryAIUsageResponse>((ok, fail) => Omc.QueryAIUsage("org-1", 0, 0, 0, ok, fail));
            Assert.Equal((0, 1, 3000L), (caption.type, caption.@switch, caption.usage));
            // No usage was recorded in the 5000 to 9000 window, so both types report 0.
            QueryAIUsageResponse[] both = Call<QueryAIUsageResponse[]>((ok, fail) => Omc.QueryAIUsages("org-1", 5000, 9000, ok, fail));
            Assert.Equal(new[] { (0, 1, 0L), (1, 0, 0L) }, both.Select(u => (u.type, u.@switch, u.usage)));
            Assert.Equal(0, Call<QueryAISwitchResponse>((ok, fail) => Omc.QueryAISwitch("org-1", 1, ok, fail)).@switch);
            Assert.Equal(VRMeeting.DB.ResourceUsageDataLogService.ResourceUsageServerConfig.none, Omc.GetResourceUsageServerConfig());
        }

        [Fact]
        public void RefusalsEndTheCallWithoutRetrying()
        {
            // The error code comes back as a string.
            Assert.Equal("400", Fail<TalratixSpaceInfo>((ok, fail) => Omc.GetSpaceInfo("spc-none", ok, fail)).Code);

            // No service token is set in this test, and the backend refuses the send. If the send
            // succeeded, done(null) would leave refused null and the next line would throw.
            ErrorResponse refused = Wait<ErrorResponse>(done => Omc.SendUsage("acc-alice", TelemetryContentCategory.VirtualDesktop, FileType.Unknown, "spc-lobby",
                VRHeadSetDevice.Vive, 10, 1000, 1, index => done(null), (e, index) => done(e)));
            Assert.Equal("Invalid auth key", refused.Msg);

            // acc-frank is unknown to the backend, so GetMe fails.
            SocialManager.instance.SetSignInAccount("acc-frank", "key-frank");
            Assert.Equal("user not found", Fail<TalratixUserInfoMe>((ok, fail) => Omc.GetMe(ok, fail)).Msg);
            // No log line mentions a retry after either refusal.
            Assert.False(Logged("Retry"));

            // Without the usage-tracking consent nothing of the user's is sent: entering a room is not reported at all.
            int requests = Logs.Count(line => line.StartsWith("[VRMeetingVFBOMCManager][DoJsonRequest]"));
            // The callback still receives the count passed in (3), even though the request count
            // below stays the same.
            Assert.Equal(3, Wait<long>(done => Omc.SendEnterRoom("acc-frank", "spc-lobby", 1000, 3, done, (e, index) => done(-1))));
            Assert.Equal(requests, Logs.Count(line => line.StartsWith("[VRMeetingVFBOMCManager][DoJsonRequest]")));
        }
    }
}
