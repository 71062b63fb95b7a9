using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.Events.UI
{
    public class ShareFileCommandEvent
    {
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

    public class UnShareFileEvent
    {
        public readonly FileType fileType;

        public UnShareFileEvent(FileType fileType)
        {
            this.fileType = fileType;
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

    public class BigScreenSharingMenuCloseBtnClickedEvent
    {
        public readonly SubMenuController subMenuController;

        public BigScreenSharingMenuCloseBtnClickedEvent(SubMenuController subMenuController)
        {
            this.subMenuController = subMenuController;
        }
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
}
