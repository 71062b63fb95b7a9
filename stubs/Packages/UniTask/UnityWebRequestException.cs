// Stand-in for Cysharp UniTask's UnityWebRequestException: a failed web request (its result, status code and text).
using System;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest.Result Result { get; }

        public long ResponseCode { get; }

        public string Text { get; }
    }
}
