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
