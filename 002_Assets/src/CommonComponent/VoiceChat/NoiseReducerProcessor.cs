using Photon.Voice;

namespace CommonComponent.VoiceChat
{
    /// <summary>A noise gate on the recorded voice: while switched on, samples below the noise floor are silenced.</summary>
    public class NoiseReducerProcessor : IProcessor<float>
    {
        public static bool enableNoiceReducer = false;

        private const float NoiseFloor = 0.005f;

        public float[] Process(float[] buf)
        {
            if (enableNoiceReducer)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    if (buf[i] > -NoiseFloor && buf[i] < NoiseFloor)
                    {
                        buf[i] = 0f;
                    }
                }
            }
            return buf;
        }

        public void Dispose()
        {
        }
    }
}
