/*
 * Declares a MenuView subclass that adds no members or behavior.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using SmartLocalization;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerInRoomToolsPanelView : MenuView
    {
    }
}
