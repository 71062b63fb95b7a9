namespace VRMeeting.Events.Bulletin
{
    /// <summary>The bulletin board's info arrived (or failed): its id and message.</summary>
    public class ReceiveBulletinBoardInfoEvent
    {
        public readonly bool isSuccess;
        public readonly string bulletinId;
        public readonly string message;

        public ReceiveBulletinBoardInfoEvent(bool isSuccess, string bulletinId, string message)
        {
            this.isSuccess = isSuccess;
            this.bulletinId = bulletinId;
            this.message = message;
        }
    }
}
