namespace VRMeeting.Menu
{
    /// <summary>
    /// What a mobile headset can take of a 3D model: a warning (the user may go on) or an error past each limit.
    /// </summary>
    public static class LimitationForMobile
    {
        public enum Limitation
        {
            None,
            Warning,
            Error
        }

        public const long FileSizeWarningBytes = 100L * 1024 * 1024;
        public const long FileSizeErrorBytes = 500L * 1024 * 1024;
        public const int FaceCountWarning = 500000;
        public const int FaceCountError = 2000000;
        public const int TextureSizeWarningMB = 256;
        public const int TextureSizeErrorMB = 1024;

        public static Limitation CheckFileSize(long bytes)
        {
            return Check(bytes, FileSizeWarningBytes, FileSizeErrorBytes);
        }

        public static Limitation CheckFaceCount(int faceCount)
        {
            return Check(faceCount, FaceCountWarning, FaceCountError);
        }

        public static Limitation CheckTextureSizeInMB(int megaBytes)
        {
            return Check(megaBytes, TextureSizeWarningMB, TextureSizeErrorMB);
        }

        private static Limitation Check(long value, long warning, long error)
        {
            return value > error ? Limitation.Error : value > warning ? Limitation.Warning : Limitation.None;
        }
    }
}
