using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A sub menu shown in a layer beside the tablet, placed at the layer's inactive position until it opens.
    /// </summary>
    public abstract class SubLayerSubMenuController : SubMenuController
    {
        public void SetInactivePosition(Vector3 position)
        {
            transform.localPosition = position;
        }
    }
}
