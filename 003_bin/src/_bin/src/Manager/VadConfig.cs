/*
 * Voice activity detection settings: frame length in milliseconds, four operating modes and sample
 * rates in Hz; for example, a 20 ms frame at 16000 Hz holds 320 samples.
 */
namespace BRARIBEX.Speech
{
    public enum VadFrameLength : long
    {
        Is10ms = 10,
        Is20ms = 20,
        Is30ms = 30,
    }

    public enum VadOperatingMode
    {
        HighQuality = 0,
        LowBitrate = 1,
        Aggressive = 2,
        VeryAggressive = 3,
    }

    public enum VadSampleRate
    {
        Is8kHz = 8000,
        Is16kHz = 16000,
        Is32kHz = 32000,
        Is48kHz = 48000,
    }
}
