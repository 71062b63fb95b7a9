/*
 * Passive view for one switch item: label, check mark, icon and default image. Every setter skips
 * work when its serialized reference is missing. SetImg fits a non-square texture inside an
 * iconSize square while keeping its aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VRMeeting.UsersProfile
{
public class SwitchBuildingItemView : MonoBehaviour
{
    [SerializeField] private RawImage img;

    [SerializeField] private GameObject defaultImg;

    [SerializeField] private TextMeshProUGUI displayName;

    [SerializeField] private GameObject checkedObj;

    [SerializeField]
    private float iconSize;

    public void SetDisplayName(string inStr)
    {
        if (null != displayName)
        {
            displayName.text = inStr;
        }
    }

    public void SetChecked(bool isChecked)
    {
        if (null != checkedObj)
        {
            checkedObj.SetActive(isChecked);
        }
    }

    public void SetImg(Texture2D tex)
    {
        if (img != null && tex != null)
        {
            img.texture = tex;

            // A square texture keeps the RectTransform's existing size.
            if (tex.width != tex.height)
            {
                var imgTrans = img.GetComponent<RectTransform>();

                float width = tex.width;
                float height = tex.height;

                // The longer side becomes iconSize and the shorter side is scaled to match. For
                // example, a 200x100 texture with iconSize 80 gives width 80 and height 100/200*80
                // = 40.
                if (width >= height)
                {
                    height = height / width * iconSize;
                    width = iconSize;
                }
                else
                {
                    width = width / height * iconSize;
                    height = iconSize;
                }

                Debug.Log($"[SwitchBuildingItemView::SetImg] iconSize: {iconSize} width: {width} height: {height}");

                // 保持中心锚点，正常生长设置固定宽高
                imgTrans.anchorMax = new Vector2(0.5f, 0.5f);
                imgTrans.anchorMin = new Vector2(0.5f, 0.5f);
                imgTrans.anchoredPosition = new Vector2(0.5f, 0.5f);
                imgTrans.sizeDelta = new Vector2(width, height);
            }

            // The icon object is activated only after a non-null texture has been applied.
            img.gameObject.SetActive(true);
        }
    }

    public void SetDefaultImgActive(bool isActive)
    {
        if (defaultImg != null)
        {
            defaultImg.SetActive(isActive);
        }
    }
}
}
