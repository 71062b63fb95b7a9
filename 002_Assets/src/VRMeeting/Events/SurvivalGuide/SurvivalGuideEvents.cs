namespace VRMeeting.Events.SurvivalGuide
{
    /// <summary>A panel of the survival guide (the tutorial) appears.</summary>
    public class SurvivalGuidePanelAppearEvent
    {
    }

    /// <summary>The user completed a step of the survival guide.</summary>
    public class SurvivalGuideStepCompletionEvent
    {
    }
}
