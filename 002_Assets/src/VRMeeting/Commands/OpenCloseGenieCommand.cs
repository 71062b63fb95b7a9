using System;

namespace VRMeeting.Commands
{
    /// <summary>
    /// Opens or closes the Genie tablet.
    /// </summary>
    public class OpenCloseGenieCommand : Command
    {
        public Action OpenCloseGenieCallback;

        public override void Execute()
        {
            if (null != OpenCloseGenieCallback)
            {
                OpenCloseGenieCallback();
            }
        }
    }
}
