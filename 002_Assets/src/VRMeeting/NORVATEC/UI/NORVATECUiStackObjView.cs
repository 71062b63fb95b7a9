using UnityEngine;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>The view of a panel or window that the NORVATEC UI stack holds.</summary>
    public class NORVATECUiStackObjView : MonoBehaviour
    {
    }
}
