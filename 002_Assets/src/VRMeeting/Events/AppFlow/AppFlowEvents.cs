namespace VRMeeting.Events.AppFlow
{
    /// <summary>The app's intro plays.</summary>
    public class PlayIntroSoundEvent
    {
    }

    /// <summary>The user is welcomed into the session.</summary>
    public class PlayWelcomeSoundEvent
    {
    }

    /// <summary>The user completed a step of the session.</summary>
    public class PlayCompletionSoundEvent
    {
    }
}
