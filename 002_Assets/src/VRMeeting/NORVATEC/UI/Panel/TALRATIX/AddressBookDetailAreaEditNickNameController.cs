using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The detail area's nickname editor (its view: AddressBookDetailAreaView.EnableEditNickNameUI).</summary>
    public class AddressBookDetailAreaEditNickNameController : MonoBehaviour
    {
    }
}
