/*
 * Business session callbacks and error listener; CompletedCallback exists both with and without a
 * typed response, and this ISDKErrorDelegate differs from the FriendGraph one only in taking a
 * BusinessFriendGraphSession.
 */
namespace FriendGraph.Business
{
    public delegate void CompletedCallback(BusinessFriendGraphSession session, long requestTime);

    public delegate void CompletedCallback<T>(BusinessFriendGraphSession session, long requestTime, T response);

    public delegate void FailedCallback(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse);

    public interface ISDKErrorDelegate : IDelegateListener
    {
        void OnSDKError(BusinessFriendGraphSession session, ErrorResponseException exception);
    }
}
