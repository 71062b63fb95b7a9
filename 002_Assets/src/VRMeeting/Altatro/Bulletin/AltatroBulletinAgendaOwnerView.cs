using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>An owner on a space's agenda (added to an owner item, whose Name and Email texts it fills).</summary>
    public class AltatroBulletinAgendaOwnerView : MonoBehaviour
    {
        public void SetData(string ownerName, string email, string headIconUrl)
        {
            transform.Find("Name").GetComponent<TMP_Text>().text = ownerName;
            transform.Find("Email").GetComponent<TMP_Text>().text = email;
        }
    }
}
