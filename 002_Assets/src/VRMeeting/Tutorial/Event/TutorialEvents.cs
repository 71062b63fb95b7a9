namespace VRMeeting.Tutorial.Event
{
    /// <summary>The settings panel opened or closed: open drop-down menus close.</summary>
    public class SettingPanelOpenCloseEvent
    {
    }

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
