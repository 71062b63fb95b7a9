/*
 * Adds to the PDF viewer a replay-page button whose press handler switches between an active and
 * an inactive action. CreateReplayPageBtn stores both actions and the created button, so it must
 * run before SetReloadPageButtonActive, which reads them.
 */
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The Genie tablet's presentation viewer: the PDF viewer's page buttons, share button and mirrored cursors, and a
    /// button that replays the page.
    /// </summary>
    public class GeniePptMenuView : GeniePdfMenuView
    {
        [SerializeField] private Transform replayPageRoot = null;
        [SerializeField] private Mesh replayPageBtnMesh;

        private VRMeetingButtonController replayPageButtonController;
        private VRMeetingButton replayPageButton;
        private UnityAction replayPageEvent;
        private UnityAction replayPageInactiveEvent;

        public void CreateReplayPageBtn(UnityAction replayPageEvent, UnityAction replayPageInactiveEvent)
        {
            this.replayPageEvent = replayPageEvent;
            this.replayPageInactiveEvent = replayPageInactiveEvent;
            // The button starts out wired to the active action only.
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, replayPageEvent, replayPageRoot, replayPageBtnMesh,
                BtnBounceType.HandExit, "STRING_BtnHint_Replay", out replayPageButtonController, out replayPageButton);
        }

        public void SetReloadPageButtonActive(bool active)
        {
            // Listeners are cleared first so that each call leaves exactly one handler on the
            // press event, either the active or the inactive action.
            replayPageButton.OnPressedEvent.RemoveAllListeners();
            replayPageButton.OnPressedEvent.AddListener(active ? replayPageEvent : replayPageInactiveEvent);
            // The look follows the same flag, and while the button is disabled its press event
            // stays wired to the inactive action.
            replayPageButtonController.SetBtnState(active ? BtnState.Normal : BtnState.Disabled);
        }
    }
}
