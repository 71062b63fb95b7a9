/*
 * Connects a model component and a view component on the same GameObject once, in Start, through
 * UniRx subscriptions. Model streams push the focused info, list contents, dashboard state and
 * dialog payload into the view. View button and list-focus streams call back into the model. The
 * model's focused info is the shared state: list focus writes it, and the thumbnail and
 * redistribution handlers read it.
 */
using UniRx;
using UnityEngine;

namespace VRMeeting.PlacedObjects
{
    public class PlacedObjectsPanelPresenter : MonoBehaviour
    {
        void Start()
        {
            // Both components must be on this GameObject; if either is missing, GetComponent
            // yields null and the first Subscribe below throws.
            var model = GetComponent<PlacedObjectsPanelModel>();
            var view = GetComponent<PlacedObjectsPanelView>();

            // Subscribe model data event
            model.focusedPlacedObjectInfo.Subscribe(info =>
            {
                view.focusedPlacedObjectInfo.Value = info;
            });
            model.onThumbnailsCapturedAsObservable.Subscribe(_ =>
            {
                // Reads the focused value when the event fires, so the refresh targets whatever is
                // focused when the thumbnails are captured.
                view.RefreshPreviewThumbnailAndIndicator(model.focusedPlacedObjectInfo.Value);
            });
            model.onPlacedObjectInfosRedistributedAsObservable.Subscribe(_ =>
            {
                view.UpdateList(model.publicInfos, model.privateInfos);
                // Runs after UpdateList, passing the focused value read at that moment.
                view.ToggleOnUnitIfFocusedInfoMismatch(model.focusedPlacedObjectInfo.Value);
            });

            model.hasAnyPlacedObjectInfos.Subscribe(view.SwitchDashboardView);
            model.dialogPayload.Subscribe(view.SetDialogInfoAndState);

            // Subscribe view event
            view.onPlacedObjectPanelListUnitFocusedAsObservable.Subscribe(unit =>
            {
                // Writing the model here loops back through the first subscription, which pushes
                // the same info into the view.
                model.focusedPlacedObjectInfo.Value = unit.GetInfo();
            });
            view.onPublicRemoveAllBtnClickedAsObservable.Subscribe(_ =>
            {
                model.AskToRemoveAllPublicObjects();
            });
            view.onPrivateRemoveAllBtnClickedAsObservable.Subscribe(_ =>
            {
                model.AskToRemoveAllPrivateObjects();
            });
            view.onRemovePreviewingObjectBtnClickedAsObservable.Subscribe(_ =>
            {
                model.AskToRemoveFocusedPlacedObject();
            });
            view.onDialogPostiveBtnClickedAsObservable.Subscribe(_ =>
            {
                model.ExcuteDialogPositiveAction();
            });
            view.onDialogNegativeBtnClickedAsObservable.Subscribe(_ =>
            {
                model.ExcuteDialogNegativeAction();
            });
            view.onBackBtnClickedAsObservable.Subscribe(_ =>
            {
                model.BackToRolesAndPermissionPanel();
            });
            view.onCloseBtnClickedAsObservable.Subscribe(_ =>
            {
                model.Close();
            });
            view.onModelTransformBtnClickedAsObservable.Subscribe(_ =>
            {
                model.ExcuteModelTransformAction();
            });
        }
    }
}
