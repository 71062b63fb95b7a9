/*
 * Session-level error codes, callbacks and the SDK error listener. NoError is 0, and every failure
 * code is a distinct negative number from -1 to -15.
 */
namespace FriendGraph
{
    public enum SDKErrorCodes
    {
        NoError = 0,
        InvaidTimeStamp = -1,
        InvaidArgument = -2,
        Timeout = -3,
        InvaidIri = -4,
        SessionClose = -5,
        WebSocketInvaidStatus = -6,
        WebSocketNotFound = -7,
        WebSocketClose = -8,
        WebSocketOpenFail = -9,
        WebSocketReconnectFail = -10,
        WebSocketResponseError = -11,
        InvaidAccountID = -12,
        InvaidBRARIBEXToken = -13,
        InternalError = -14,
        NULL_FG_SESSION = -15,
    }

    /// <summary>
    /// Carries requestTime alongside progress, so a handler can tell concurrent requests apart by
    /// that value.
    /// </summary>
    public delegate void ProgressCallback(FriendGraphSession session, long requestTime, float progress);

    public interface ISDKErrorDelegate : IDelegateListener
    {
        void OnSDKError(FriendGraphSession session, ErrorResponseException exception);
    }
}
