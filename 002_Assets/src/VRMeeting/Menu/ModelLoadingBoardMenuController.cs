/*
 * Forwards the model's floor position, requester name and load progress to its view. Each frame it
 * has the view update its transform, so the board keeps facing the headset transform set at Start.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The board over a 3D model's place while it is downloaded and loaded: who requested it, the progress, facing the user.
    /// </summary>
    public class ModelLoadingBoardMenuController : MenuController
    {
        private ModelLoadingBoardMenuView modelLoadingBoardMenuView;

        protected override void SetMenuView(MenuView view)
        {
            modelLoadingBoardMenuView = view as ModelLoadingBoardMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Start()
        {
            base.Start();
            if (null != VRSystem.instance)
            {
                modelLoadingBoardMenuView.SetFacingTarget(VRSystem.instance.HmdManager.transform);
            }
        }

        private void Update()
        {
            modelLoadingBoardMenuView.UpdateViewTransform();
        }

        public void SetFloorPosition(Vector3 position)
        {
            modelLoadingBoardMenuView.SetFloorPosition(position);
        }

        /// <summary>
        /// Setting the requester also resets the progress through the view's parameterless
        /// ChangeProgress and starts the loading animation. Call it once when a load begins, before
        /// ChangeProgress(float) reports updates.
        /// </summary>
        public void SetRequestByName(string requestBy)
        {
            modelLoadingBoardMenuView.SetRequestByName(requestBy);
            modelLoadingBoardMenuView.ChangeProgress();
            modelLoadingBoardMenuView.StartLoadingAnimation();
        }

        public void ChangeProgress(float progress)
        {
            modelLoadingBoardMenuView.ChangeProgress(progress);
        }
    }
}
