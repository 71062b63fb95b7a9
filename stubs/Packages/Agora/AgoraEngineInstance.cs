// Stand-in for the SyncImage plug-in's Agora video engine: keeps the encoder settings it is given (nothing is encoded or sent).
using Agora.Rtc;

namespace SyncImage
{
    public static class AgoraEngineInstance
    {
        public static int EncodeWidth { get; private set; } = 1280;

        public static int EncodeHeight { get; private set; } = 720;

        public static int EncodeBitrate { get; private set; }

        public static int EncodeMinBitrate { get; private set; }

        public static FRAME_RATE EncodeFramerate { get; private set; } = FRAME_RATE.FRAME_RATE_FPS_15;

        public static int EncodeMinFramerate { get; private set; }

        public static void SetVideoEncodeResolution(int width, int height)
        {
            EncodeWidth = width;
            EncodeHeight = height;
        }

        public static void SetEncodeBitrate(int bitrate) => EncodeBitrate = bitrate;

        public static void SetEncodeMinBitrate(int bitrate) => EncodeMinBitrate = bitrate;

        public static void SetEncodeFramerate(FRAME_RATE framerate) => EncodeFramerate = framerate;

        public static void SetEncodeMinFramerate(int framerate) => EncodeMinFramerate = framerate;
    }
}
