/*
 * Both checks reject null and empty strings but let a whitespace-only value pass. The token error
 * uses a fixed message, so the token itself never appears in the exception.
 */
namespace FriendGraph
{
    /// <summary>
    /// Checks of the credentials a request is sent with.
    /// </summary>
    public static class Utility
    {
        public static void CheckAccountID(string accountID)
        {
            if (string.IsNullOrEmpty(accountID))
            {
                throw ErrorResponseException.InvaidAccountIDException(accountID);
            }
        }

        public static void CheckBRARIBEXToken(string braribexToken)
        {
            if (string.IsNullOrEmpty(braribexToken))
            {
                throw ErrorResponseException.SDKException(SDKErrorCodes.InvaidBRARIBEXToken, "Empty BRARIBEX token");
            }
        }
    }
}
