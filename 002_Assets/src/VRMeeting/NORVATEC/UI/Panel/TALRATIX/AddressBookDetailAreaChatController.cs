using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The detail area's chat view before the recycled conversation list (AddressBookDetailAreaRsrChatController) replaced it.</summary>
    public class AddressBookDetailAreaChatController : MonoBehaviour
    {
    }
}
