using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.Events.UI
{
    public class MenuFocusEvent
    {
        public readonly string menuName;

        public MenuFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }

    public class MenuLeaveFocusEvent
    {
        public readonly string menuName;

        public MenuLeaveFocusEvent(string menuName)
        {
            this.menuName = menuName;
        }
    }

    public class MenuItemSelectEvent
    {
        public MenuItemSelectEvent() { }
    }

    public class LobbySettingMenuCloseEvent
    {
        public LobbySettingMenuCloseEvent() { }
    }

    public class LoginSettingBackBtnClickEvent
    {
        public LoginSettingBackBtnClickEvent() { }
    }

    public class LanguageChangeEvent
    {
        public readonly string languageCode;

        public LanguageChangeEvent(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class GeneiButtonPressEvent
    {
        public readonly Hand hand;
        public readonly InputInfo info;
        public readonly BtnState btnState;
        public readonly GenieButtonReactType reactType;
        public readonly GameObject reactTargetObj;
        public readonly Action onDestroyCallback;
        public readonly string buttonId;

        public GeneiButtonPressEvent(Hand hand, InputInfo info, BtnState btnState, GenieButtonReactType reactType, GameObject reactTargetObj, Action onDestroyCallback, string buttonId)
        {
            this.hand = hand;
            this.info = info;
            this.btnState = btnState;
            this.reactType = reactType;
            this.reactTargetObj = reactTargetObj;
            this.onDestroyCallback = onDestroyCallback;
            this.buttonId = buttonId;
        }
    }

    public class MenuOpenEvent
    {
        public MenuOpenEvent() { }
    }

    public class MenuCloseEvent
    {
        public MenuCloseEvent() { }
    }

    public class CloseMainMenuEvent
    {
        public CloseMainMenuEvent() { }
    }

    public class OpenTabletEvent
    {
        public OpenTabletEvent() { }
    }

    public class SubMenuOpenEvent
    {
        public SubMenuOpenEvent() { }
    }

    public class SubMenuCloseEvent
    {
        public SubMenuCloseEvent() { }
    }

    public class LeftSubLayerOpenEvent
    {
        public LeftSubLayerOpenEvent() { }
    }

    public class LeftSubLayerCloseEvent
    {
        public LeftSubLayerCloseEvent() { }
    }

    public class MidSubLayerOpenEvent
    {
        public MidSubLayerOpenEvent() { }
    }

    public class MidSubLayerCloseEvent
    {
        public MidSubLayerCloseEvent() { }
    }

    public class AllSubLayerClosedEvent
    {
        public AllSubLayerClosedEvent() { }
    }

    public class HandMenuOccupiedEvent
    {
        public HandMenuOccupiedEvent() { }
    }

    public class FileBrowserOpenCommandEvent
    {
        public FileBrowserOpenCommandEvent() { }
    }

    public class MenuUiUnRegisterTouchPadCmdEvent
    {
        public MenuUiUnRegisterTouchPadCmdEvent() { }
    }

    public class UploadLogMenuEnableEvent
    {
        public UploadLogMenuEnableEvent() { }
    }

    public class UploadLogMenuDisableEvent
    {
        public UploadLogMenuDisableEvent() { }
    }

    public class BRBMenuOpenEvent
    {
        public BRBMenuOpenEvent() { }
    }

    public class BRBMenuCloseEvent
    {
        public BRBMenuCloseEvent() { }
    }

    public class LeaveMeetingDialogOpenedEvent
    {
        public LeaveMeetingDialogOpenedEvent() { }
    }

    public class CleanRoomDialogOpenedEvent
    {
        public CleanRoomDialogOpenedEvent() { }
    }

    public class QuickStartGuideMenuSpawnEvent
    {
        public QuickStartGuideMenuSpawnEvent() { }
    }

    public class ReopenModelMenuEvent
    {
        public ReopenModelMenuEvent() { }
    }

    public class CloseModelMenuEvent
    {
        public CloseModelMenuEvent() { }
    }

    /// <summary>A 3D model file of the room opened (from the content browser): the model is shared where it is placed.</summary>
    public class Open3DModelFileEvent
    {
        public readonly string filename;
        public readonly string underFolder;
        public readonly FileOpUiEvents.FileBlobInfoData blobData;
        public readonly UnityEngine.Vector3 position;
        public readonly long lastWriteTimeStamp;
        public readonly UnityEngine.GameObject modelLoadBoard;

        public Open3DModelFileEvent(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData blobData, UnityEngine.Vector3 position, long lastWriteTimeStamp, UnityEngine.GameObject modelLoadBoard)
        {
            this.filename = filename;
            this.underFolder = underFolder;
            this.blobData = blobData;
            this.position = position;
            this.lastWriteTimeStamp = lastWriteTimeStamp;
            this.modelLoadBoard = modelLoadBoard;
        }
    }

    public class QuickStartGuideMenuDestroyEvent
    {
        public enum RootCause
        {
            Clicked,
            Closed
        }

        public readonly RootCause rootCause;

        public QuickStartGuideMenuDestroyEvent(RootCause rootCause)
        {
            this.rootCause = rootCause;
        }
    }

    public class RetrieveMainMenuEvent
    {
        public readonly Transform mainMenuTrans;

        public RetrieveMainMenuEvent(Transform mainMenuTrans)
        {
            this.mainMenuTrans = mainMenuTrans;
        }
    }

    public class GenieTabletScaledEvent
    {
        public readonly Vector3 scale;

        public GenieTabletScaledEvent(Vector3 scale)
        {
            this.scale = scale;
        }
    }

    public class UiStartDragEvent
    {
        public readonly GameObject DragGo;
        public readonly Hand DragHand;

        public UiStartDragEvent(GameObject dragGo, Hand dragHand)
        {
            DragGo = dragGo;
            DragHand = dragHand;
        }
    }

    public class UiStopDragEvent
    {
        public readonly GameObject DragGo;
        public readonly Hand DragHand;

        public UiStopDragEvent(GameObject dragGo, Hand dragHand)
        {
            DragGo = dragGo;
            DragHand = dragHand;
        }
    }

    public class MenuUiRegisterTouchPadCmdEvent
    {
        public readonly int GameObjectId;

        public MenuUiRegisterTouchPadCmdEvent(int gameObjectId)
        {
            GameObjectId = gameObjectId;
        }
    }

    public class WaitForRequestEvent
    {
        public readonly bool startWaiting;
        public readonly string msg;

        public WaitForRequestEvent(bool startWaiting, string msg = "")
        {
            this.startWaiting = startWaiting;
            this.msg = msg;
        }
    }

    public class OpenPptFileEvent
    {
        public readonly string filename;
        public readonly string underFolder;

        public OpenPptFileEvent(string filename, string underFolder)
        {
            this.filename = filename;
            this.underFolder = underFolder;
        }
    }

    public class OpenMovieFileEvent
    {
        public readonly string filename;
        public readonly string underFolder;

        public OpenMovieFileEvent(string filename, string underFolder)
        {
            this.filename = filename;
            this.underFolder = underFolder;
        }
    }

    public class OpenPictureFileEvent
    {
        public readonly string filename;
        public readonly string underFolder;
        public readonly FileOpUiEvents.FileBlobInfoData fileBlobInfoData;

        public OpenPictureFileEvent(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData fileBlobInfoData)
        {
            this.filename = filename;
            this.underFolder = underFolder;
            this.fileBlobInfoData = fileBlobInfoData;
        }
    }

    public class OpenPdfFileEvent
    {
        public readonly string filename;
        public readonly string underFolder;
        public readonly FileOpUiEvents.FileBlobInfoData blobData;

        public OpenPdfFileEvent(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData blobData)
        {
            this.filename = filename;
            this.underFolder = underFolder;
            this.blobData = blobData;
        }
    }

    public class ScreenPreShareEvent
    {
        public readonly string filename;
        public readonly string underFolder;

        public ScreenPreShareEvent(string filename, string underFolder)
        {
            this.filename = filename;
            this.underFolder = underFolder;
        }
    }

    public class UnShareFileEvent
    {
        public readonly FileType fileType;

        public UnShareFileEvent(FileType fileType)
        {
            this.fileType = fileType;
        }
    }

    public class BigScreenSharingMenuCloseBtnClickedEvent
    {
        public readonly SubMenuController subMenuController;

        public BigScreenSharingMenuCloseBtnClickedEvent(SubMenuController subMenuController)
        {
            this.subMenuController = subMenuController;
        }
    }

    public class OpenModelMenuEvent
    {
        public readonly string modelControlOwner;
        public readonly bool isOriginalModel;
        public readonly float scaleFactor;
        public readonly GameObject currentModel;
        public readonly FileType fileType;

        public OpenModelMenuEvent(string modelControlOwner, bool isOriginalModel, float scaleFactor, GameObject currentModel, FileType fileType)
        {
            this.modelControlOwner = modelControlOwner;
            this.isOriginalModel = isOriginalModel;
            this.scaleFactor = scaleFactor;
            this.currentModel = currentModel;
            this.fileType = fileType;
        }
    }

    public class ShareFileCommandEvent
    {
    }

    /// <summary>Asks the model menu to take its shared model off (at once, or through the room's request).</summary>
    public class CloseModelCommandEvent
    {
        public readonly bool immediatelyRequest;

        public CloseModelCommandEvent(bool immediatelyRequest)
        {
            this.immediatelyRequest = immediatelyRequest;
        }
    }

    public class PdfPageUpEvent
    {
    }

    public class PdfPageDownEvent
    {
    }

    public class PptPageChangeEvent
    {
        public readonly PptMenuModel.PageAct pageAct;

        public PptPageChangeEvent(PptMenuModel.PageAct pageAct)
        {
            this.pageAct = pageAct;
        }
    }

    public class OpenFileRequestEvent
    {
        public readonly FileType fileType;

        // The RTSP movie open names no type.
        public OpenFileRequestEvent(FileType fileType = FileType.Movie)
        {
            this.fileType = fileType;
        }
    }

    public class ShareFileRequestEvent
    {
    }

    public class ShareFileEvent
    {
        public readonly FileType fileType;

        public ShareFileEvent(FileType fileType)
        {
            this.fileType = fileType;
        }
    }

    public class SharePdfFileEvent
    {
        public string filename;
        public string underFolder;
        public Texture texture;
        public int pageIndex;
        public float moveX;
        public float moveY;
        public float scale;
        public int screenIndex;
    }

    public class UnsharePdfFileEvent
    {
        public readonly int screenIndex;

        public UnsharePdfFileEvent(int screenIndex)
        {
            this.screenIndex = screenIndex;
        }
    }

    public class SharePptRtspEvent
    {
        public string filename;
        public Texture texture;
    }

    public class UnsharePptHlsEvent
    {
        public readonly int screenIndex;

        public UnsharePptHlsEvent(int screenIndex)
        {
            this.screenIndex = screenIndex;
        }
    }

    public class RequestPptPageEvent
    {
    }

    public class ShareMovieFileEvent
    {
        public string filename;
        public Texture texture;
    }

    public class SharePictureFileEvent
    {
        public string filename;
        public string underFolder;
        public FileOpUiEvents.FileBlobInfoData blobInfoData;
        public Texture texture;
    }

    public class PdfStatusCompleteEvent
    {
    }

    public class PptStatusCompleteEvent
    {
    }

    public class UpdatePdfStatusRequestEvent
    {
    }

    public class UpdatePdfStatusRequestCompleteEvent
    {
    }

    public class UpdatePdfStatusRequestErrorEvent
    {
    }

    public class BigScreenSharingMenuSpawnEvent
    {
    }

    public class ClickEvent
    {
    }

    public class NonselectableEvent
    {
    }

    public class IsBuferingEvent
    {
        public readonly bool isBuffering;

        public IsBuferingEvent(bool isBuffering)
        {
            this.isBuffering = isBuffering;
        }
    }

    public class SpectatorCameraActiveEvent
    {
        public readonly bool isActive;

        public SpectatorCameraActiveEvent(bool isActive)
        {
            this.isActive = isActive;
        }
    }

    public class OpenFileCompleteEvent
    {
        public readonly FileType fileType;

        public OpenFileCompleteEvent(FileType fileType)
        {
            this.fileType = fileType;
        }
    }

    public class FileRequestErrorEvent
    {
        public readonly string msg;

        public FileRequestErrorEvent(string msg)
        {
            this.msg = msg;
        }
    }
}
