/*
 * Presenter events: stop all of the local user's sharing, immediately or not, and another user
 * setting the presenter by id or clearing it.
 */
namespace VRMeeting.Events
{
    public class StopAllMySharingEvent
    {
        public readonly bool immediately;

        public StopAllMySharingEvent(bool immediately)
        {
            this.immediately = immediately;
        }
    }

    public class PresenterSetByOtherEvent
    {
        public readonly string id;

        public PresenterSetByOtherEvent(string id)
        {
            this.id = id;
        }
    }

    public class PresenterClearByOtherEvent
    {
    }
}
