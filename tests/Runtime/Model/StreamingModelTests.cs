/*
 * Starts the host scene against a local backend and checks how the StreamingModel component
 * streams the sample model. Both nodes get meshes, colliders, occlusion culling objects and their
 * materials. A distant camera first receives the coarse level, which is refined later. A model
 * with another hash code fails without creating any node objects. Each test owns the backend
 * through its using block, and Player.RunUntil or Player.Run advance frames so that loading can
 * progress.
 */
using System;
using Backend;
using Microsoft.AspNetCore.Builder;
using ModelLoading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Runtime.Model
{
    public class StreamingModelTests
    {
        private static StreamingModel StartScene(out WebApplication app)
        {
            Player.Reset();
            app = BackendServer.Start();
            // The backend URL is set before BuildScene so that the scene streams from this server.
            Host.Program.BackendUrl = BackendServer.BaseUrl(app);
            Host.Program.BuildScene();
            return GameObject.Find("StreamingModel").GetComponent<StreamingModel>();
        }

        [Fact]
        public void Start_StreamsTheSampleModelIntoNodeObjects()
        {
            StreamingModel model = StartScene(out WebApplication app);
            using (app)
            {
                bool loaded = false;
                model.SetLoadedCallback(() => loaded = true);
                Assert.True(Player.RunUntil(() => loaded, 30f));
                // Half a second more of frames after the loaded callback, before the node objects
                // are inspected.
                Player.Run(0.5f);
                foreach (string node in new[] { "0", "1" })
                {
                    Transform nodeObject = model.transform.Find(node);
                    Assert.True(nodeObject.GetComponent<MeshFilter>().sharedMesh.vertexCount > 0);
                    Assert.NotNull(nodeObject.GetComponent<MeshCollider>().sharedMesh);
                    Assert.NotNull(nodeObject.GetComponent<StreamingOcclusionCullingObject>());
                }
                Material lit = model.transform.Find("0").GetComponent<MeshRenderer>().sharedMaterial;
                Assert.Equal("Standard", lit.shader.name);
                Assert.NotNull(lit.GetTexture("_MainTex"));
                // Node 1's material is unlit, so it gets the unlit shader instead of Standard.
                Assert.Equal("Valsafen/Unlit", model.transform.Find("1").GetComponent<MeshRenderer>().sharedMaterial.shader.name);
                Assert.Empty(Player.Exceptions);
            }
        }

        [Fact]
        public void Update_RefinesTheCoarseLevelOfAFarViewerWithinTheBudget()
        {
            StreamingModel model = StartScene(out WebApplication app);
            using (app)
            {
                // From 1000 units away the first level shown is the coarse one: 4 vertices, a 2 ×
                // 2 vertex grid.
                GameObject.Find("Main Camera").transform.position = new Vector3(0f, 0f, -1000f);
                int loadedVertices = 0;
                model.SetLoadedCallback(() => loadedVertices = model.transform.Find("0").GetComponent<MeshFilter>().sharedMesh.vertexCount);

                Assert.True(Player.RunUntil(() => loadedVertices > 0, 30f));
                Assert.Equal(4, loadedVertices);
                // Refinement to the 25-vertex level must follow within 10 seconds.
                Assert.True(Player.RunUntil(() => model.transform.Find("0").GetComponent<MeshFilter>().sharedMesh.vertexCount == 25, 10f));
            }
        }

        [Fact]
        public void Start_ModelOfAnotherHashCode_FailsAndShowsNothing()
        {
            StreamingModel model = StartScene(out WebApplication app);
            using (app)
            {
                // Set after BuildScene but before any frame has run, so the load uses this hash
                // code and fails the checksum check.
                model.hashCode = "another-model";
                // The source's Close() sends the transfer report; the frames after the failure let it finish.
                Exception failure = null;
                bool loaded = false;
                model.SetLoadedCallback(() => loaded = true);
                model.SetLoadFailedCallback(e => failure = e);
                Assert.True(Player.RunUntil(() => failure != null, 30f));
                Player.RunUntil(() => false, 1f);

                Assert.False(loaded);
                // Not a single node object is created under the model.
                Assert.Equal(0, model.transform.childCount);
            }
        }
    }
}
