/*
 * Makes Unity web request operations awaitable by wrapping them in an awaiter; the token overload
 * aborts the underlying request when the token is cancelled.
 */
using System.Threading;
using UnityEngine.Networking;

namespace Valsafen
{
    public static class ExtensionMethods {
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOp){
            return new UnityWebRequestAwaiter(asyncOp);
        }
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOp, CancellationToken ct){
            ct.Register(() => asyncOp.webRequest.Abort());
            return new UnityWebRequestAwaiter(asyncOp);
        }
    }
}
