using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The tablet's model menu as far as the tablet calls it (the menu comes with the model interaction issue).
    /// </summary>
    public class ModelMenuV2Controller : SubMenuController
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
