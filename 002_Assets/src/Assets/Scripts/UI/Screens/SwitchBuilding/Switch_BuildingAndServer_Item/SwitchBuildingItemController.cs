/*
 * Drives one entry in the list of organizations or buildings to switch to. Each Initialize
 * overload stores an id and display name for callers to read, sets the label, and starts an
 * asynchronous icon load. Organization icons are downloaded by key through
 * VrMeetingWebServiceHelper and decoded from bytes. Building icons come from
 * VRMeetingSceneImgManager. On success the view shows the texture and hides the default image.
 * Failures are only logged, so the default image stays visible. SetChecked forwards the selection
 * state to the view.
 */
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.UsersProfile
{
public class SwitchBuildingItemController : MonoBehaviour
{
    private static readonly string TAG = "SwitchBuildingItemController";
    [SerializeField]
    private SwitchBuildingItemView view;

    private string id;
    public string Id => id;

    private string displayName;
    public string DisplayName => displayName;

    public void Initialize(TalratixOrgInfoBasic orgInfo)
    {
        // Name and image key are passed through SyncStringUtils.GetHideString before they are
        // logged.
        Debug.Log($"[{TAG}::Initialize] Org name: {SyncStringUtils.GetHideString(orgInfo.name, 3)} imgKey: {SyncStringUtils.GetHideString(orgInfo.image, 3)}");
        // Data setting
        id = orgInfo.org_id;
        displayName = orgInfo.name;

        // UI setting
        SetOrgImg(orgInfo.image);
        view.SetDisplayName(orgInfo.name);
    }

    public void Initialize(OrgMeetingAndTypeModel buildInfo)
    {
        Debug.Log($"[{TAG}::Initialize] Building name: {SyncStringUtils.GetHideString(buildInfo.name, 3)} imgKey: {SyncStringUtils.GetHideString(buildInfo.customScene, 3)}");
        // Data setting
        id = buildInfo.roomId;
        displayName = buildInfo.name;

        // UI setting
        SetBuildingImg(buildInfo.customScene);
        view.SetDisplayName(buildInfo.name);
    }

    public void SetChecked(bool isChecked)
    {
        view.SetChecked(isChecked);
    }

    private void SetOrgImg(string imgKey)
    {
        // With no key, no download starts and the default image stays.
        if (string.IsNullOrEmpty(imgKey))
        {
            Debug.LogError($"[{TAG}::SetOrgImg] imgKey is null or empty!");
            return;
        }

        Debug.Log($"[{TAG}::SetOrgImg");
        var webHelper = new VrMeetingWebServiceHelper();
        // Passes a string-result callback, a bytes callback (the lambda routes to the byte[]
        // overload) and an error callback.
        webHelper.DownloadFromUrl(imgKey, null,
                   new CallbackDefs.StringDelegate(OnDownloadFromUrlComplete),
                   (byte[] inBytes, string inPath) => {OnDownloadFromUrlComplete(inBytes, inPath);},
                   new CallbackDefs.StringDelegate(OnDownloadPosterTextureError));
    }

	private void OnDownloadFromUrlComplete(string inStr)
	{
		Debug.Log($"[{TAG}::OnDownloadFromUrlComplete] inStr : " + inStr);
	}

	private void OnDownloadFromUrlComplete(byte[] inBytes, string inPath)
	{
		Debug.Log($"[{TAG}::OnDownloadFromUrlComplete] bytes : " + (inBytes != null ? inBytes.Length : 0));
		if (inBytes != null
			&& inBytes.Length > 0)
		{
			// The 2x2 size is a placeholder: LoadImage resizes the texture to the decoded image,
			// and passing true makes it non-readable, freeing the CPU-side copy.
			Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			texture.LoadImage(inBytes, true);
            view.SetImg(texture);
            view.SetDefaultImgActive(false);
		}
		else
		{
			Debug.LogError($"[{TAG}::OnDownloadFromUrlComplete] Downloaded image is corrupted");
		}
	}

	private void OnDownloadPosterTextureError(string inErr)
	{
		Debug.LogError($"[{TAG}::OnDownloadFromUrlComplete] inErr: " + inErr);
	}

    private void SetBuildingImg(string imgKey)
    {
        Debug.Log($"[{TAG}::SetBuildingImg]");
        VRMeetingSceneImgManager.Instance.GetPreviewImgByCustomSceneOrUgcId(imgKey, (Texture2D inTex, string inSceneName) =>
        {
            // A null texture means no preview was found, so the default image is left showing.
            if (inTex == null)
            {
                Debug.LogError($"[{TAG}::SetBuildingImg][GetPreviewImgByCustomSceneOrUgcId] Building icon not found! imgKey: {SyncStringUtils.GetHideString(imgKey, 3)}");
                return;
            }
            Debug.Log($"[{TAG}::SetBuildingImg][GetPreviewImgByCustomSceneOrUgcId] Download icon success");
            view.SetImg(inTex);
            view.SetDefaultImgActive(false);
        });
    }
}
}
