/*
 * Envelope types for websocket traffic. An outgoing WebSocketMsgReq wraps a payload with a
 * WebSocketReq header. An incoming message derives from WebSocketMsgRes, which carries both a req
 * header and a res result, and the generic form adds the typed payload.
 */
using System;
using UnityEngine;

namespace FriendGraph.Model
{
    using Newtonsoft.Json;

    /// <summary>
    /// 請求體
    /// </summary>
    [Serializable]
    public sealed class WebSocketReq
    {
        public string id; // 訊息ID，隨機產生
        public int kind; // 訊息類型
        public int code; // 標籤碼
    }

    /// <summary>
    /// 返回體
    /// </summary>
    [Serializable]
    public sealed class WebSocketRes
    {
        public bool ok; // true：成功； false：失敗
        public long time; // 時間ms
        public string msg; // 消息
    }

    /// <summary>
    /// 請求訊息
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public sealed class WebSocketMsgReq<T> where T : class
    {
        public T data;
        /// <summary>
        /// Starts as an empty header, so id, kind and code keep their defaults until set.
        /// </summary>
        public WebSocketReq req = new WebSocketReq();

        public WebSocketMsgReq(T data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// 返回訊息
    /// </summary>
    public abstract class WebSocketMsgRes
    {
        public WebSocketReq req;
        public WebSocketRes res;

        /// <summary>
        /// Creates both headers up front, so every derived response starts with non-null req and
        /// res before any fields are filled.
        /// </summary>
        public WebSocketMsgRes()
        {
            req = new WebSocketReq();
            res = new WebSocketRes();
        }
    }

    /// <summary>
    /// 返回訊息
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public sealed class WebSocketMsgRes <T>: WebSocketMsgRes where T : class
    { 
        public T data;

        /// <summary>
        /// Only the payload is taken here; the base constructor has already created req and res.
        /// </summary>
        public WebSocketMsgRes(T data)
        {
            this.data = data;
        }
    }
}
