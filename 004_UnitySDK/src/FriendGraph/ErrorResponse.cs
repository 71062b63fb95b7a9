using System;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph
{
    /// <summary>
    /// What a failed call hands to its FailedCallback: who raised it (the SDK or the server), its code and message.
    /// </summary>
    [Serializable]
    public class ErrorResponse
    {
        public enum ErrorType
        {
            SDK_ERROR,
            SDK = SDK_ERROR,
            BusinessEntity,
        }

        public ErrorType errorType;

        [SerializeField] private string code;
        [SerializeField] private string msg;

        public string Code
        {
            get => code;
            set => code = value;
        }

        public string Msg
        {
            get => msg;
            set => msg = value;
        }

        public UnityWebRequest.Result Result { get; set; }

        /// <summary>The code as an SDK error (errorType SDK).</summary>
        public SDKErrorCodes SDKErrorCode => Enum.TryParse(code, out SDKErrorCodes value) ? value : SDKErrorCodes.InternalError;

        /// <summary>The code as a server error (errorType BusinessEntity).</summary>
        public CSErrorCodes CSErrorCodes => Enum.TryParse(code, out CSErrorCodes value) ? value : CSErrorCodes.NoError;

        public override string ToString()
        {
            return $"{errorType} {code}: {msg}";
        }
    }
}
