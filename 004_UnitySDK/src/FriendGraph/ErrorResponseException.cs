/*
 * An exception that carries an ErrorResponse, with a message built from it. Static factories build
 * SDK-side errors by pairing a fixed SDKErrorCodes value with a message that names the account.
 */
using System;

namespace FriendGraph
{
    /// <summary>
    /// Carries an ErrorResponse through the SDK's async calls to the FailedCallback or ISDKErrorDelegate.
    /// </summary>
    public class ErrorResponseException : Exception
    {
        /// <summary>
        /// The message comes from ErrorResponse.ToString, giving "&lt;errorType&gt; &lt;code&gt;:
        /// &lt;msg&gt;".
        /// </summary>
        public ErrorResponseException(ErrorResponse errorResponse) : base(errorResponse.ToString())
        {
            ErrorResponse = errorResponse;
        }

        public ErrorResponse ErrorResponse { get; }

        /// <summary>
        /// The code is stored as its enum name, so ErrorResponse.SDKErrorCode can parse it back
        /// with Enum.TryParse. For example, SessionClose is stored as "SessionClose" and read back
        /// as SessionClose.
        /// </summary>
        internal static ErrorResponseException SDKException(SDKErrorCodes code, string msg)
        {
            ErrorResponse response = new ErrorResponse();
            response.errorType = ErrorResponse.ErrorType.SDK_ERROR;
            response.Code = code.ToString();
            response.Msg = msg;
            return new ErrorResponseException(response);
        }

        public static ErrorResponseException InvaidAccountIDException(string accountID)
        {
            return SDKException(SDKErrorCodes.InvaidAccountID, $"Invalid account id: {accountID}");
        }

        public static ErrorResponseException SessionCloseException(string accountID)
        {
            return SDKException(SDKErrorCodes.SessionClose, $"Session of account {accountID} is closed");
        }

        public static ErrorResponseException WebSocketNotFoundException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketNotFound, $"No web socket for account {accountID}");
        }

        public static ErrorResponseException WebSocketInvaidStatusException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketInvaidStatus, $"Web socket of account {accountID} is not connected");
        }

        /// <summary>
        /// Raises the code WebSocketReconnectFail.
        /// </summary>
        public static ErrorResponseException WebSocketNoNetworkMaxTryException(string accountID)
        {
            return SDKException(SDKErrorCodes.WebSocketReconnectFail, $"Web socket of account {accountID} failed to reconnect");
        }

        /// <summary>
        /// The unrecognised response text is copied into the message as it came.
        /// </summary>
        public static ErrorResponseException WebSocketResponseErrorException(string accountID, string response)
        {
            return SDKException(SDKErrorCodes.WebSocketResponseError, $"Web socket of account {accountID} got an unknown message: {response}");
        }
    }
}
