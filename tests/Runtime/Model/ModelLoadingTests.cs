/*
 * Runs the streaming model loader end to end against containers that ModelFiles builds in memory
 * and writes to temporary files. Most tests call LoadAsync, which resets the simulated player,
 * opens the container in a ModelImplementation with a viewer camera and awaits its loading. They
 * then load single detail levels of a node through LoadLevelAsync. Other tests drive the lower
 * layers directly: header and section parsing, legacy JSON parsing, material creation, level
 * selection with swap planning, the priority queue, the preview, collider download from a local
 * backend and mesh conversion. Destroyed scene objects only read as null after Player.Step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ModelLoading;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.StandIn;
using Valsafen;
using Xunit;

namespace Tests.Runtime.Model
{
    public class ModelLoadingTests
    {
        /// <summary>
        /// Model identity shared by every test. ModelFiles.Sample and ModelFiles.Checksum build the
        /// container checksum from it, and a container written for another string is refused.
        /// </summary>
        private const string HashCode = "test-model";

        /// <summary>A model streamed from a container file into a root object, as seen from a viewer at a distance.</summary>
        private static async Task<(ModelImplementation Model, ModelNode Root)> LoadAsync(byte[] container, float viewerDistance = 3f)
        {
            // Clears the simulated player so objects and cameras from an earlier test do not carry
            // over into this one.
            Player.Reset();
            ModelImplementation model = new ModelImplementation(ModelFiles.WriteTemp(container), HashCode, null, null, new MaterialFlags(), new StreamingModelRuntimeOptions(), CancellationToken.None);
            // The geometry root and the viewer camera are set before EnsureLoading is awaited;
            // level selection later measures from this camera.
            model.GeometryTransform = new GameObject("Model").transform;
            model.ViewerCamera = new GameObject("Viewer").AddComponent<Camera>();
            // The viewer sits viewerDistance back along negative z. The level-selection test
            // passes 1000 so that the coarse level wins.
            model.ViewerCamera.transform.position = new Vector3(-0.5f, 0.5f, -viewerDistance);
            Exception failure = null;
            // A load failure arrives through this callback rather than as an exception, so it is
            // captured here and asserted null after the await.
            model.OnLoadFail = e => failure = e;
            await model.EnsureLoading(CancellationToken.None);
            Assert.Null(failure);
            return (model, model.GetModel());
        }

        private static async Task<ModelBundle> LoadLevelAsync(ModelNode node, int level)
        {
            // Loads a batch of one key through the shared loader and returns its only bundle.
            // Level 0 is the finer level, as node 0's triangle counts of 32 and 2 show.
            return (await ModelLoader.LoadModelsAsync(new List<NodeKey> { new NodeKey(node, level) }, CancellationToken.None))[0];
        }

        [Fact]
        public async Task LoadModelAsync_ReadsHeaderSectionsAndNodeTree()
        {
            string path = ModelFiles.WriteTemp(ModelFiles.Sample(HashCode));
            FileRangeReader source = new FileRangeReader(path);
            // This constructor takes the reader and path directly, so LoadModelAsync can be called
            // without EnsureLoading.
            ModelImplementation model = new ModelImplementation(source, HashCode, path, CancellationToken.None);

            ModelLoader.ModelLoadResult result = await ModelLoader.LoadModelAsync(source, model, new MaterialFlags(), CancellationToken.None);

            Assert.Equal(ModelFiles.Checksum(HashCode), result.Header.Checksum);
            Assert.Equal(new[] { "root.json", "0_0.mesh", "0_1.mesh", "1_0.mesh", "0.jpg", "1.ktx2" }, result.Sections.Select(s => s.Name));
            Assert.True(result.SectionsByName["root.json"].IsCompressed);
            Assert.Equal(new[] { "0", "1" }, result.Model.Children.Select(c => c.NodePath));
            Assert.Equal(new[] { 32, 2 }, result.Model.Children[0].Levels.Select(l => l.TriangleCount));
            // Both levels of node 0 resolve to one ColorMap instance, so the texture is shared
            // rather than held twice; the bundle test checks the same on loaded textures.
            Assert.Same(result.Model.Children[0].Levels[0].ColorMap, result.Model.Children[0].Levels[1].ColorMap);
            Assert.True(result.Model.Children[1].Levels[0].Material.unlit);
            // Bounds are available right after the header load, before any mesh of the node has
            // been read.
            Assert.Equal(-2f, result.Model.Children[1].GetBounds().minX);
        }

        [Fact]
        public async Task ParseAsync_BeforeVersion003_DerivesAreasAndTriangleCounts()
        {
            // Version 0.0.2 JSON carries no surfaceArea or triangleCounts, so the parser must
            // derive them from the bounding box and the geometry lists.
            byte[] json = System.Text.Encoding.UTF8.GetBytes(@"{ ""version"": ""0.0.2"", ""geometry"": [],
                ""boundingBox"": { ""maxX"": 1, ""maxY"": 2, ""maxZ"": 3 },
                ""children"": [ { ""geometry"": [""a"", ""b""], ""children"": [] }, { ""geometry"": [""c""], ""children"": [] } ] }");

            ModelNodeJson root = (await ModelNodeJson.ParseAsync(json, false, CancellationToken.None)).Item1;

            // 22 matches 2·(1·2 + 2·3 + 1·3), the surface of a box from the origin to (1, 2, 3);
            // child 1 gets half of that.
            Assert.Equal(22, root.surfaceArea);
            Assert.Equal(11, root.children[1].surfaceArea);
            // Child 0 lists two geometries and gets one count per entry, each a quarter of the one
            // before.
            Assert.Equal(new[] { 50000, 12500 }, root.children[0].triangleCounts);
        }

        [Fact]
        public async Task LoadModelAsync_ChecksumOfAnotherHashCode_LoadsNothing()
        {
            // The container is written for another string, so its checksum differs from the one
            // expected for HashCode.
            string path = ModelFiles.WriteTemp(ModelFiles.Sample("another-model"));
            FileRangeReader source = new FileRangeReader(path);
            ModelImplementation model = new ModelImplementation(source, HashCode, path, CancellationToken.None);

            ModelLoader.ModelLoadResult result = await ModelLoader.LoadModelAsync(source, model, new MaterialFlags(), CancellationToken.None);

            // A checksum mismatch shows up as empty result fields, not as an exception.
            Assert.Null(result.Model);
            Assert.Null(result.Sections);
        }

        [Fact]
        public async Task LoadAsync_BuildsMeshAndSharesTexturesByReference()
        {
            (ModelImplementation model, ModelNode root) = await LoadAsync(ModelFiles.Sample(HashCode));
            ModelNode node = root.Children[0];

            // The same node is loaded at both levels so that texture sharing across levels can be
            // compared on real bundles.
            ModelBundle fine = await LoadLevelAsync(node, 0);
            ModelBundle coarse = await LoadLevelAsync(node, 1);

            // 25 vertices with 32 triangles fit a 5 × 5 vertex grid of 4 × 4 quads with two
            // triangles each. So few vertices stay within 16-bit indices.
            Assert.Equal(25, fine.MeshAsset.vertexCount);
            Assert.Equal(IndexFormat.UInt16, fine.MeshAsset.indexFormat);
            Assert.Equal(new Vector3(-0.25f, 0f, 0f), fine.MeshAsset.vertices[1]);
            Assert.Equal(new[] { 0, 5, 1 }, fine.MeshAsset.triangles.Take(3));
            Assert.Equal(8, fine.MainTexture.width);
            // Both levels must get the same texture object, not just equal pixels.
            Assert.Same(fine.MainTexture, coarse.MainTexture);
            Assert.Equal(0.8f, fine.MaterialAsset.albedo.x, 3);
            // Child 1 uses the KTX2 section, which arrives decoded as RGBA32.
            Texture2D ktx = (await LoadLevelAsync(root.Children[1], 0)).MainTexture;
            Assert.Equal(TextureFormat.RGBA32, ktx.format);
            Assert.Equal(4, ktx.height);
        }

        [Fact]
        public async Task LoadAsync_MoreThan65535Vertices_UsesUInt32Indices()
        {
            // One node holding a 256 × 256 quad grid: 257 × 257 = 66049 vertices and 2 × 256 × 256
            // = 131072 triangles, which matches its triangleCounts entry.
            byte[] container = ModelFiles.Container(ModelFiles.Checksum(HashCode),
                ("root.json", System.Text.Encoding.UTF8.GetBytes(@"{ ""version"": ""0.0.3"", ""geometry"": [], ""children"": [
                    { ""geometry"": [""big.mesh""], ""material"": [""m""], ""triangleCounts"": [131072], ""children"": [] } ],
                    ""materials"": { ""m"": {} } }"), false),
                ("big.mesh", ModelFiles.Grid(256), false));
            ModelNode root = (await LoadAsync(container)).Root;

            Mesh mesh = (await LoadLevelAsync(root.Children[0], 0)).MeshAsset;

            Assert.Equal(257 * 257, mesh.vertexCount);
            // 66049 vertices exceed the 65536 that 16-bit indices can address, so the mesh must
            // use UInt32.
            Assert.Equal(IndexFormat.UInt32, mesh.indexFormat);
            // The highest index reaches the last vertex, 66048, which shows the indices were not
            // cut down to 16 bits.
            Assert.Equal(257 * 257 - 1, mesh.triangles.Max());
        }

        [Fact]
        public async Task LoadAsync_CancelledLoad_LoadsOnTheNextRequest()
        {
            ModelNode node = (await LoadAsync(ModelFiles.Sample(HashCode))).Root.Children[0];
            // Cancelling straight after the request starts must surface as an
            // OperationCanceledException from the awaited task.
            using (CancellationTokenSource cancel = new CancellationTokenSource())
            {
                Task<List<ModelBundle>> load = ModelLoader.LoadModelsAsync(new List<NodeKey> { new NodeKey(node, 0) }, cancel.Token);
                cancel.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => load);
            }

            // A second request for the same key, with a token that is never cancelled, still
            // yields a mesh. The cancelled load therefore leaves nothing behind that blocks later
            // requests.
            Assert.NotNull((await LoadLevelAsync(node, 0)).MeshAsset);
        }

        [Fact]
        public async Task LoadAsync_UnreadableTexture_IsMissingOnEveryLoad()
        {
            // A container whose only texture section holds 100 zero bytes, which cannot be decoded
            // as a texture.
            byte[] container = ModelFiles.Container(ModelFiles.Checksum(HashCode),
                ("root.json", System.Text.Encoding.UTF8.GetBytes(@"{ ""version"": ""0.0.3"", ""geometry"": [], ""children"": [
                    { ""geometry"": [""a.mesh""], ""material"": [""m""], ""colorMap"": [""bad.ktx2""], ""triangleCounts"": [2], ""children"": [] } ],
                    ""materials"": { ""m"": {} } }"), false),
                ("a.mesh", ModelFiles.Grid(1), false),
                ("bad.ktx2", new byte[100], false));
            ModelNode node = (await LoadAsync(container)).Root.Children[0];

            // The load runs on the thread pool and races a 5-second delay, so a texture failure
            // that hangs the load fails the test instead of blocking it.
            Task<ModelBundle> again = Task.Run(() => LoadLevelAsync(node, 0));

            Assert.Same(again, await Task.WhenAny(again, Task.Delay(5000)));
            // The undecodable texture comes back as null, while the mesh of the same level still
            // loads.
            Assert.Null((await again).MainTexture);
            Assert.NotNull((await again).MeshAsset);
        }

        [Fact]
        public async Task Instantiate_BuildsNodeObjectWithMaterial_AndUnloadDestroysIt()
        {
            (ModelImplementation model, ModelNode root) = await LoadAsync(ModelFiles.Sample(HashCode));
            ModelNode node = root.Children[0];
            ModelBundle bundle = await LoadLevelAsync(node, 0);

            // Builds the node's scene object under the model's geometry transform from the bundle
            // loaded above.
            node.Instantiate(bundle, model.GeometryTransform, null, null, new MaterialFlags(), true);

            GameObject nodeObject = node.SceneObject;
            Material material = nodeObject.GetComponent<MeshRenderer>().sharedMaterial;
            // An opaque node gets the built-in Standard shader, and _Mode 0 is that shader's
            // opaque mode.
            Assert.Equal("Standard", material.shader.name);
            Assert.Equal(0f, material.GetFloat("_Mode"));
            Assert.Equal(bundle.MainTexture, material.GetTexture("_MainTex"));
            Assert.Equal(0.2f, material.GetFloat("_Metallic"), 3);
            // Metallic is given as the value 0.2 with no map, so the metallic map keyword stays
            // off.
            Assert.False(material.IsKeywordEnabled("_METALLICGLOSSMAP"));
            Assert.Equal(LightProbeUsage.Off, nodeObject.GetComponent<MeshRenderer>().lightProbeUsage);
            Assert.NotNull(nodeObject.GetComponent<MeshCollider>());
            Assert.Equal(0, node.GetCurrentLevel());

            // Unload only requests destruction; Unity destroys objects at the end of a frame, so
            // the player is stepped once before the checks.
            node.Unload();
            Player.Step();

            // Unity's overloaded == reports destroyed objects as null, which is how the
            // destruction of both the object and its material is detected.
            Assert.True(nodeObject == null);
            Assert.True(material == null);
            // -1 means no level is shown any more.
            Assert.Equal(-1, node.GetCurrentLevel());
        }

        [Fact]
        public void CreateMaterial_TransparentOrCutout_SetsBlendingAndQueue()
        {
            Player.Reset();
            // Prepares the shaders the factory chooses from, before any CreateMaterial call.
            MaterialFactory.Initialize();

            // The two calls differ in every flag. The asserts show the first yields an
            // alpha-blended transparent material and the second a double-sided alpha-tested one.
            Material blend = MaterialFactory.CreateMaterial(true, 1, false, false);
            Material cutout = MaterialFactory.CreateMaterial(false, 2, true, false);

            // The Transparent queue and a OneMinusSrcAlpha destination factor give ordinary alpha
            // blending.
            Assert.Equal((int) RenderQueue.Transparent, blend.renderQueue);
            Assert.Equal((int) BlendMode.OneMinusSrcAlpha, blend.GetInt("_DstBlend"));
            Assert.True(blend.IsKeywordEnabled("_ALPHABLEND_ON"));
            Assert.Equal("Valsafen/Standard (Specular setup) Double Sided", cutout.shader.name);
            Assert.Equal((int) RenderQueue.AlphaTest, cutout.renderQueue);
            Assert.True(cutout.IsKeywordEnabled("_ALPHATEST_ON"));
        }

        [Fact]
        public async Task SelectLevel_FarViewerTakesCoarseLevel_AndSimplifierPlansTheRefinement()
        {
            (ModelImplementation far, ModelNode root) = await LoadAsync(ModelFiles.Sample(HashCode), 1000f);
            ModelNode node = root.Children[0];
            // Loaded 1000 units away, the node picks the coarse level 1, and SelectLevel also
            // records that level as current.
            Assert.Equal(1, node.SelectLevel());
            Assert.Equal(1, node.GetCurrentLevel());
            // With the camera 0.2 units from the model, level 0 becomes the choice again.
            far.ViewerCamera.transform.position = new Vector3(-0.5f, 0.5f, -0.2f);
            Assert.Equal(0, node.SelectLevel());

            // BuildTree gives the tree shown now and Simplify gives the tree wanted under a budget
            // argument of 1000. PlanSwaps writes the changes from the first to the second into
            // swaps.
            TreeNode shown = Simplifier.BuildTree(root).Item1;
            Simplifier.SimplifySettings settings = new Simplifier.SimplifySettings { MaxSteps = 1000, HighErrorBudget = 1.1, LowErrorBudget = 5, ErrorThreshold = 3 };
            TreeNode wanted = Simplifier.Simplify(new List<ModelNode> { root }, 1000, settings)[0];
            List<SwapPlanner.SwapCandidate> swaps = new List<SwapPlanner.SwapCandidate>();
            SwapPlanner.PlanSwaps(shown, wanted, swaps);

            SwapPlanner.SwapCandidate best = SwapPlanner.PickBestCandidate(swaps, false).Value;
            Assert.Equal(SwapPlanner.SwapCandidate.SwapKind.LeafToLeaf, best.Kind);
            Assert.Equal(new NodeKey(node, 0), best.Targets.Single());
            // 30 matches the 32 triangles of level 0 minus the 2 of level 1.
            Assert.Equal(30, best.IndexCost);
            // Once the node is retained, the same candidate list yields no best swap at all.
            node.Retain();
            Assert.Null(SwapPlanner.PickBestCandidate(swaps, false));
        }

        [Fact]
        public void PriorityQueue_DequeuesByPriority()
        {
            // Lower priority values come out first; the order between the tied b and c is not
            // asserted.
            PriorityQueue<string> queue = new PriorityQueue<string>();
            queue.Enqueue("b", 2f);
            queue.Enqueue("a", 1f);
            queue.Enqueue("c", 2f);

            Assert.Equal("a", queue.DequeueMin());
            // MaxPriority reads the highest remaining priority, and Count confirms that both b and
            // c are still queued.
            Assert.Equal(2f, queue.MaxPriority());
            Assert.Equal(2, queue.Count());
        }

        [Fact]
        public async Task ScenePreview_LoadsDrawsAndDisposes()
        {
            Player.Reset();
            string path = ModelFiles.WriteTemp(ModelFiles.Sample(HashCode));
            Transform anchor = new GameObject("Preview").transform;

            // No separate start call is made: the preview's loading is already under way as
            // Loading once the constructor returns.
            ScenePreview preview = new ScenePreview(path, HashCode, anchor, 1, CancellationToken.None);
            await preview.Loading;
            preview.Draw();
            preview.Dispose();

            // Loading stays successfully completed after Dispose, so disposal does not turn a
            // finished load into a fault.
            Assert.True(preview.Loading.IsCompletedSuccessfully);
        }

        [Fact]
        public void FetchColliderMesh_DownloadsAndDecodesTheMesh()
        {
            Player.Reset();
            // A local backend serves files over HTTP, and the mesh is uploaded to it with PUT
            // before the fetch starts.
            using (Microsoft.AspNetCore.Builder.WebApplication app = Backend.BackendServer.Start())
            {
                string url = Backend.BackendServer.BaseUrl(app) + "/files/collider.mesh";
                new System.Net.Http.HttpClient().PutAsync(url, new System.Net.Http.ByteArrayContent(ModelFiles.Grid(2))).Result.EnsureSuccessStatusCode();

                Task<Mesh> fetch = null;
                // The fetch is started on the player's main thread. Frames are then run for up to
                // 10 seconds until its task completes.
                Player.RunOnMainThread(() => fetch = ModelImplementation.FetchColliderMesh(url));
                Assert.True(Player.RunUntil(() => fetch != null && fetch.IsCompleted, 10f));

                // Grid(2) gives 3 × 3 = 9 vertices and 2 × 2 quads × 2 triangles × 3 = 24 indices.
                Assert.Equal(9, fetch.Result.vertexCount);
                Assert.Equal(24, fetch.Result.triangles.Length);
            }
        }

        [Fact]
        public void MeshConverter_BuildsAndRebuildsThroughMeshData()
        {
            Player.Reset();
            // A unit quad of four vertices and two triangles, all facing negative z, with a single
            // UV set.
            MeshData2 data = new MeshData2
            {
                Vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) },
                Normals = Enumerable.Repeat(new Vector3(0, 0, -1), 4).ToArray(),
                Triangles = new[] { 0, 2, 1, 1, 2, 3 },
                UvSets = new List<Vector2[]> { new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } }
            };

            // The same data goes through both the direct build and the rebuild path. Each result
            // must reproduce every array and, with only four vertices, use 16-bit indices.
            foreach (Mesh mesh in new[] { MeshConverter.CreateMesh(data), MeshConverter.RebuildMeshFromVertexData(data) })
            {
                Assert.Equal(data.Vertices, mesh.vertices);
                Assert.Equal(data.Normals, mesh.normals);
                Assert.Equal(data.Triangles, mesh.triangles);
                Assert.Equal(data.UvSets[0], mesh.uv);
                Assert.Equal(IndexFormat.UInt16, mesh.indexFormat);
            }
        }
    }
}
