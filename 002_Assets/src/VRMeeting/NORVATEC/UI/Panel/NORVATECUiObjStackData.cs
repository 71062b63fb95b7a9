using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>A stack of the UI: the windows opened from one panel (or at one place), the latest on top.</summary>
    public class NORVATECUiObjStackData
    {
        public GameObject rootPanel;
        public readonly List<NORVATECUiStackObj> uiObjs = new List<NORVATECUiStackObj>();
    }
}
