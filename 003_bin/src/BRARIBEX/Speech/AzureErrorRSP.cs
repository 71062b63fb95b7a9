using System;
using Microsoft.CognitiveServices.Speech;

namespace BRARIBEX.Speech
{
    /// <summary>
    /// A speech-service cancellation as the engine reports it (JSON) to its event handler and the hub to the client.
    /// </summary>
    [Serializable]
    public class AzureErrorRSP
    {
        public CancellationReason Reason { get; set; }
        public CancellationErrorCode Code { get; set; }
        public string ErrorDetails { get; set; }
    }
}
