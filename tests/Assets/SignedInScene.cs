using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonComponent;
using Tests.FriendGraph;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Assets
{
    /// <summary>The start's scene over the in-process backend (signed in as the seeded account), its log, and the console.</summary>
    public abstract class SignedInScene : IDisposable
    {
        protected readonly List<string> Logs = new List<string>();

        protected SignedInScene(FriendGraphBackend backend)
        {
            Player.Reset();
            ((IDictionary)typeof(EventBus).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            Host.Program.BackendUrl = backend.Url;
            Host.Program.BuildScene();
            Application.logMessageReceived += OnLog;
            Player.Step();
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            lock (Logs)
            {
                Logs.Add(message);
            }
        }

        protected bool Logged(string text)
        {
            lock (Logs)
            {
                return Logs.Exists(line => line.Contains(text));
            }
        }

        /// <summary>Starts a call and runs frames until it calls back; returns what it handed back.</summary>
        protected static T Wait<T>(Action<Action<T>> start)
        {
            bool done = false;
            T result = default;
            start(value =>
            {
                result = value;
                done = true;
            });
            Assert.True(Player.RunUntil(() => done, 10f), "no callback");
            return result;
        }

        protected static string Do(params string[] commands)
        {
            StringWriter writer = new StringWriter();
            foreach (string command in commands)
            {
                Player.Command(command, writer);
            }
            return writer.ToString();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Player.Reset();
        }
    }
}
