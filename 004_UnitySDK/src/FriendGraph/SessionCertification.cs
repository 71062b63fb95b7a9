namespace FriendGraph
{
    /// <summary>
    /// The account id and BRARIBEX token that a request is sent for.
    /// </summary>
    public class SessionCertification : ISessionCertification
    {
        public SessionCertification(string accountID, string braribexToken)
        {
            AccountID = accountID;
            BRARIBEXToken = braribexToken;
        }

        public string AccountID { get; }

        public string BRARIBEXToken { get; }
    }
}
