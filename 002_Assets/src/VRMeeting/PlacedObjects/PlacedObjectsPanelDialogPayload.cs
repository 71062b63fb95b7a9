using System;

namespace VRMeeting.PlacedObjects
{
    /// <summary>What the placed-objects panel's dialog asks (string keys, or a text already in the user's language) and does on each answer.</summary>
    public class PlacedObjectsPanelDialogPayload
    {
        public readonly string title;
        public readonly string content;
        public readonly string positiveBtnString;
        public readonly string negativeBtnString;
        public readonly Action positiveAction;
        public readonly Action negativeAction;

        public PlacedObjectsPanelDialogPayload(string title, string content, string positiveBtnString, string negativeBtnString, Action positiveAction, Action negativeAction)
        {
            this.title = title;
            this.content = content;
            this.positiveBtnString = positiveBtnString;
            this.negativeBtnString = negativeBtnString;
            this.positiveAction = positiveAction;
            this.negativeAction = negativeAction;
        }
    }
}
