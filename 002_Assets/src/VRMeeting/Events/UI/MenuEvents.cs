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
}
