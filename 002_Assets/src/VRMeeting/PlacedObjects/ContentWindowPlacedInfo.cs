using UnityEngine;
using VRMeeting.NORVATEC.UI.ContentWindow;

namespace VRMeeting.PlacedObjects
{
    /// <summary>A content window of the room (public when published); removing it closes it as its bar's Close does.</summary>
    public class ContentWindowPlacedInfo : PlacedObjectInfo, ITargetGameObjectRef
    {
        private readonly NORVATECContentWindowBaseController window;

        public GameObject targetGameObject { get { return window.gameObject; } }

        public ContentWindowPlacedInfo(NORVATECContentWindowBaseController window) : base(window.StatusBar.StatusBarView.GetTitleText(), window.IsPublished)
        {
            this.window = window;
        }

        public override void EmitRemoveEvent()
        {
            window.CloseWindow(true);
        }
    }
}
