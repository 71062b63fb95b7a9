/*
 * Checks sign-in through the login menu against the backend. A good sign-in fills the data
 * manager's user and session data, the social manager's access token and the friend graph session.
 * A wrong password keeps the screen with an error and leaves no meeting room data, and a correct
 * sign-in afterwards still succeeds.
 */
using CommonComponent;
using FriendGraph;
using Tests.FriendGraph;
using VRMeeting;
using Xunit;

namespace Tests.Assets
{
    /// <summary>The login screen the start opens (MN15), checked by the backend stand-in's sign-in route.</summary>
    public class LoginTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        public LoginTests(FriendGraphBackend backend) : base(backend)
        {
        }

        [Fact]
        public void SignInKeepsTheUserTheRoomAndTheFriendGraphSession()
        {
            Assert.True(SignIn("bob", "2002", "abcd"));

            VRMeetingDataManager data = VRMeetingDataManager.instance;
            Assert.Equal("acc-bob", data.UsersData.Me.Profile.Id);
            Assert.Equal("Bob", data.UsersData.Me.Profile.Name);
            Assert.True(data.SessionData.CurrentMeetingRoomData.IsHost);
            Assert.Equal("2002", data.SessionData.CurrentFileRoomData.roomId);
            // The file room token only has to be present; its value is not checked.
            Assert.False(string.IsNullOrEmpty(data.SessionData.CurrentFileRoomData.token));
            Assert.Equal("key-bob", SocialManager.instance.GetAccessToken());
            Assert.True(SocialManager.instance.IsSignInAccount("acc-bob"));
            Assert.NotNull(Singleton<FriendGraphManager>.Instance.GetSession("acc-bob"));
        }

        [Fact]
        public void WrongPasswordShowsTheErrorAndKeepsTheScreen()
        {
            Assert.False(SignIn("carol", "1001", "12345"));

            // The password field shows one asterisk for each of the five typed characters.
            Assert.Equal("*****", Text("LoginMenu/Password/Text"));
            Assert.Equal("The user name, room ID or password is incorrect.", Text("LoginMenu/Error"));
            Assert.Contains("[LoginMenuController][OnLoginFailed] ERROR_LOGIN_WRONG_PASSWORD", Logs);
            Assert.Null(VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData);
            // After the failed attempt the logged account id is the empty string, not null.
            Assert.Equal(string.Empty, SocialManager.instance.GetLoggedAccountId());

            // Same screen with the right password; this user signs in but is not host.
            Assert.True(SignIn("carol", "1001", "1234"));
            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsHost);
        }
    }
}
