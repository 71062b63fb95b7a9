/*
 * Runs the backend in-process with its file host and lets tests upload and fetch over HTTP. Its
 * static helpers make seeded data and wait on data-layer tasks while stepping frames, since those
 * tasks can depend on the player loop to finish.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using UnityEngine.StandIn;

namespace Tests.Runtime.Data
{
    /// <summary>The backend's file host in-process, and frames run while a task of the data layer completes.</summary>
    internal sealed class DataHost : IDisposable
    {
        /// <summary>
        /// Each instance starts its own server, and disposing it stops that server.
        /// </summary>
        public readonly WebApplication App = Backend.BackendServer.Start();
        public string Url => Backend.BackendServer.BaseUrl(App);

        public void Upload(string path, byte[] data)
        {
            using HttpClient client = new HttpClient();
            // Blocks until the upload ends and throws on a non-success status, so a test never
            // goes on without its file.
            client.PutAsync(Url + "/files/" + path, new ByteArrayContent(data)).Result.EnsureSuccessStatusCode();
        }

        public string Get(string pathAndQuery)
        {
            using HttpClient client = new HttpClient();
            return client.GetStringAsync(Url + pathAndQuery).Result;
        }

        public static byte[] Bytes(int count, int seed = 1)
        {
            byte[] data = new byte[count];
            // A fixed seed gives the same bytes on every call, so tests can compare read results
            // with slices of this array.
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>Runs frames until the task ends (at most 15 s) and gives its result.</summary>
        public static T Await<T>(Task<T> task)
        {
            Await((Task)task);
            // The task has ended by now, so this does not block. It rethrows the task's own
            // exception rather than an AggregateException.
            return task.GetAwaiter().GetResult();
        }

        public static void Await(Task task)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(15);
            while (!task.IsCompleted && DateTime.UtcNow < end)
            {
                // One frame per pass, with a short sleep so background work can progress. After 15
                // s the assertion below fails the test.
                Player.Step();
                Thread.Sleep(2);
            }
            Xunit.Assert.True(task.IsCompleted, "task did not end in time");
        }

        public void Dispose()
        {
            App.StopAsync().Wait();
        }
    }
}
