namespace VRMeeting.Tutorial.Event
{
    /// <summary>The tutorial lights or unlights the minimap's grid-view button.</summary>
    public class ShowMiniMapGridBtnTutorialLightEvent
    {
        public readonly bool isEnable;

        public ShowMiniMapGridBtnTutorialLightEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }

    /// <summary>The tutorial switches the minimap to its grid view.</summary>
    public class ShowGridViewMapTutorialEvent
    {
    }
}
