using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Backend;
using FriendGraph;
using Microsoft.AspNetCore.Builder;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.FriendGraph
{
    /// <summary>The backend stand-in, started once for a test class.</summary>
    public sealed class FriendGraphBackend : IDisposable
    {
        public FriendGraphBackend() : this(null)
        {
        }

        /// <summary>The backend over the test's own copy of the seed.</summary>
        internal FriendGraphBackend(Action<JsonNode> editSeed)
        {
            App = BackendServer.Start(editSeed: editSeed);
            Url = BackendServer.BaseUrl(App);
        }

        public WebApplication App { get; }

        public string Url { get; }

        public void Dispose()
        {
            // Stop the host before disposing it. Dispose is synchronous, so both calls block until
            // they finish.
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    /// <summary>The start's scene over the backend stand-in, and waiting for a call's callback by running frames.</summary>
    public abstract class FriendGraphScene : IDisposable
    {
        protected FriendGraphScene(FriendGraphBackend backend)
        {
            // The player is reset before the scene is built against this fixture's backend URL.
            Player.Reset();
            Host.Program.BackendUrl = backend.Url;
            Host.Program.BuildScene();
            Manager = Singleton<FriendGraphManager>.Instance;
        }

        private readonly List<string> _sessions = new List<string>();

        protected FriendGraphManager Manager { get; }

        /// <summary>A community session (with its notification socket), destroyed when the test ends.</summary>
        protected FriendGraphSession Open(string accountID, string token)
        {
            // The ID is recorded before the session is created, so Dispose calls DestorySession
            // for it even if CreateSession throws.
            _sessions.Add(accountID);
            return Manager.CreateSession(accountID, token);
        }

        /// <summary>Starts a call and runs frames until it calls back; returns what it handed back.</summary>
        internal static T Wait<T>(Action<Action<T>> start)
        {
            bool done = false;
            T result = default;
            // The callback stores the value before it sets done, so once RunUntil sees done,
            // result holds that value.
            start(value =>
            {
                result = value;
                done = true;
            });
            // If the callback never comes within the limit, the test fails with "no callback" and
            // does not return a default value.
            Assert.True(Player.RunUntil(() => done, 10f), "no callback");
            return result;
        }

        public virtual void Dispose()
        {
            // Sessions are destroyed before the player is reset, so their sockets close while the
            // scene still exists.
            foreach (string accountID in _sessions)
            {
                Manager.DestorySession(accountID);
            }
            Player.Reset();
        }
    }
}
