/*
 * Lets await work on a Unity web request operation: the awaiter subscribes to the operation's
 * completed event and runs the stored continuation when it fires. GetResult returns nothing, so
 * callers read any result from the request itself.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;
using UnityEngine;
namespace Valsafen
{
    public class UnityWebRequestAwaiter : INotifyCompletion {
        UnityWebRequestAsyncOperation request;
        Action continuation;
        
        public UnityWebRequestAwaiter(UnityWebRequestAsyncOperation asyncOp){
            request = asyncOp;
            if(asyncOp != null)
                asyncOp.completed += OnRequestCompleted;
        }

        public bool IsCompleted {
            get{
                return request.isDone;
            }
        }
        public void GetResult(){ }
        public void OnCompleted(Action continuation) {
            this.continuation = continuation;
        }

        void OnRequestCompleted(AsyncOperation obj) {
            continuation?.Invoke();
        }
    }
}
