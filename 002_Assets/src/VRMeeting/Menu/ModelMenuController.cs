using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The older model menu as far as the tablet calls it (the tablet tries it before ModelMenuV2Controller; the repo's
    /// model menu prefab holds the V2 one, so none of these is made).
    /// </summary>
    public class ModelMenuController : SubMenuController
    {
        public string ModelControlOwner { get; set; }

        public bool IsOriginalModel { get; set; }

        public float ScaleFactor { get; set; }

        public GameObject CurrentModel { get; set; }

        public FileType CurrentFileType { get; set; }

        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        public void StopShareByOther()
        {
        }
    }
}
