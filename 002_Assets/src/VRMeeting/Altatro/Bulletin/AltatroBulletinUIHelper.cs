using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>A space bulletin board placed in a custom scene; its tag names the bulletin it shows.</summary>
    public class AltatroBulletinUIHelper : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tagText;

        private string uiTag;

        public string UITag
        {
            get { return uiTag; }
        }

        public void SetUITag(string tag)
        {
            uiTag = tag;
            tagText.text = uiTag;
        }
    }
}
