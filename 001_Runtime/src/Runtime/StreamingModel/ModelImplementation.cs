/*
 * Manages one streamed model from loading to discard. EnsureLoading starts a single shared
 * LoadAsync under loadLock. LoadAsync opens a data source, loads the node tree, records the root
 * children and node count, picks a level for each target node, loads their bundles and
 * instantiates them under GeometryTransform with the configured materials. Cancellation can come
 * from the owner, from the caller or from Discard, and a failed or cancelled load clears loadTask
 * so it can be started again. Static helpers download collider bytes and decode them into a mesh.
 */
namespace Valsafen
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System;
    using UnityEngine.Networking;
    using Object = UnityEngine.Object;
    using System.Threading;
    using ModelLoading;
    using Localization;

    public class ModelImplementation {

        private UnityEngine.Transform geometryTransform;
        public UnityEngine.Transform GeometryTransform { 
            get => geometryTransform;
            set => geometryTransform=value;}
        private UnityEngine.Camera viewerCamera;
        public UnityEngine.Camera ViewerCamera { 
            get => viewerCamera;
            set => viewerCamera=value;}

        /// <summary>
        /// Passed to every node instantiation in EnqueueRender.
        /// </summary>
        public bool UseOcclusionCulling;
        private bool isInitialized;
        public bool IsInitialized { get => isInitialized; private set => isInitialized=value; }
        private bool isDiscarded;
        public bool IsDiscarded { get => isDiscarded; private set => isDiscarded=value; }
        private string cachePrefix;
        public string CachePrefix { get => cachePrefix; private set => cachePrefix=value; }

        private double quality=4.0;
        public double Quality { 
            get => quality; 
            set => quality=value; 
        }

        public double QualityPriority => runtimeOptions.qualityPriority;

        
        /// <summary>
        /// Cancelled and set to null by Discard; its token is linked into every load.
        /// </summary>
        CancellationTokenSource discardTokenSource=new CancellationTokenSource ();

        /// <summary>
        /// Set either by the internal constructor or by LoadAsync, and closed when a load fails or
        /// is cancelled.
        /// </summary>
        DataSource source;


        private async Task LoadAsync(CancellationToken cancellationToken) {
            if (IsDiscarded) {
                return;
            }
            try {
                // The linked token cancels if the owner, the caller of EnsureLoading or Discard
                // cancels.
                using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ownerCancellationToken, cancellationToken, discardTokenSource.Token)) {
                    var token = linkedTokenSource.Token;

                    source=await SourceFactory.CreateSourceAsync(url, token);
                    CachePrefix = source.Path();

                    var downloadedSceneResult = await ModelLoader.LoadModelAsync(source, this, materialFlags, token);
                    // Both a cancelled load and a missing model close the source and clear
                    // loadTask, but only the missing-model case raises OnLoadFail, with an
                    // InvalidDataException carrying the url.
                    if (token.IsCancellationRequested||downloadedSceneResult.Model==null) {
                        source.Close();
                        rootNode=null;
                        lock (loadLock)
                        {
                            loadTask = null;
                        }
                        if (!token.IsCancellationRequested) OnLoadFail?.Invoke(new InvalidDataException(url));
                        return;
                    }
                    rootNode = downloadedSceneResult.Model;
                    // Cleared first so that a repeated load does not keep children from an earlier
                    // tree.
                    rootChildren.Clear();
                    foreach (var child in rootNode.Children) {
                        rootChildren.Add(child);
                    }

                    uint count=(uint)ModelLoader.CountNodes(rootNode);
                    SetNodeCount(count);
                    var targets = new List<ModelNode>();
                    ModelLoader.CollectTargets(rootNode,targets);
                    var nodeKeys = new List<NodeKey>();
                    
                    foreach(var n in targets) {
                        // Each target node is paired with the level that its own SelectLevel call
                        // returns.
                        nodeKeys.Add(new NodeKey(n,n.SelectLevel()));
                    }

                    List<ModelBundle> awaited;
                    try {
                        awaited = await ModelLoader.LoadModelsAsync(nodeKeys, token);
                    } catch (OperationCanceledException ) 
                    {
                        // A cancelled bundle load unloads the partial tree and resets loadTask
                        // without raising OnLoadFail.
                        source?.Close();
                        rootNode?.Unload();
                        rootNode = null;
                        lock (loadLock) {
                            loadTask=null;
                        }
                        return;
                    }
                    // If Discard ran during the await, nothing is instantiated.
                    if (IsDiscarded) {
                        return;
                    }
                    foreach(var initial in awaited) {
                        EnqueueRender(initial);
                    }
                    // Becomes true only after every initial bundle has been instantiated.
                    IsInitialized = true;
                    OnLoadSuccess?.Invoke();
                }
            } catch(Exception e) {
                // Any other exception, including a cancellation thrown by an earlier await, resets
                // loadTask, is logged and is reported through OnLoadFail.
                lock (loadLock) {
                    loadTask=null;
                }
                UnityEngine.Debug.LogException(e);
                OnLoadFail?.Invoke(e);
            }
        }
        /// <summary>
        /// Set once in the constructors, with a resource default when hashCode is null.
        /// </summary>
        private string hashValue;
        internal string GetHashValue() {
            return hashValue;
        }
        private void SetHashValue(string value) {
            hashValue=value;
        }
        private uint nodeCount;
        internal uint GetNodeCount() {
            return nodeCount;
        }

        private void SetNodeCount(uint value) {
            nodeCount=value;
        }
        /// <summary>
        /// A HashSet, so duplicate children are counted once by GetNodeSetCount.
        /// </summary>
        private readonly HashSet<ModelNode> rootChildren = new HashSet<ModelNode>();
        private readonly string url;
        private readonly Material material;
        private readonly Material transparentMaterial;
        private readonly MaterialFlags materialFlags;
        private readonly StreamingModelRuntimeOptions runtimeOptions;
        private readonly CancellationToken ownerCancellationToken;
        /// <summary>
        /// Guards only loadTask, which keeps the check and start in EnsureLoading atomic.
        /// </summary>
        private object loadLock = new object();
        private Task loadTask;
        private ModelNode rootNode;

        internal uint GetNodeSetCount() {
            return (uint) rootChildren.Count;
        }

        /// <summary>
        /// Converts the camera's world position into the geometry's local space; both
        /// GeometryTransform and ViewerCamera must be set.
        /// </summary>
        internal Vector3 GetViewerLocalPosition() {
            return GeometryTransform.worldToLocalMatrix.MultiplyPoint(ViewerCamera.transform.position);
        }

        /// <summary>
        /// url and the runtime options are required, and a null for either throws
        /// ArgumentNullException.
        /// </summary>
        public ModelImplementation(string url, string hashCode, Material material, Material transparentMaterial, MaterialFlags materialFlags, StreamingModelRuntimeOptions streamingModelRuntimeOptionsSettings, CancellationToken ownerCancellationToken)
        {
            this.url=url??throw new ArgumentNullException(StringResources.DecodedString44()); 
            this.material = material;
            this.transparentMaterial = transparentMaterial;
            this.materialFlags = materialFlags;
            runtimeOptions = streamingModelRuntimeOptionsSettings??throw new ArgumentNullException(StringResources.DecodedString45());
            this.ownerCancellationToken = ownerCancellationToken;
            SetHashValue(hashCode??StringResources.DecodedString17());
        }

        /// <summary>
        /// Wraps an existing source; url, the materials and the runtime options stay unset, so
        /// HasValidUrl returns false.
        /// </summary>
        internal ModelImplementation (DataSource source,string hashCode,string cachePrefix,CancellationToken ownerCancellationToken) {
            this.source=source;
            CachePrefix=cachePrefix;
            this.ownerCancellationToken = ownerCancellationToken;
            SetHashValue(hashCode??StringResources.DecodedString17());
        }

        /// <summary>
        /// Concurrent callers share one load task, so only the first caller's token is linked in. A
        /// later call starts a new load only after a failure path has set loadTask back to null.
        /// </summary>
        internal Task EnsureLoading(CancellationToken cancellationToken) {
            
            lock(loadLock) {
                if (loadTask!=null) {
                    return loadTask;
                }
                loadTask=LoadAsync(cancellationToken);
                return loadTask;
            }
        }

        /// <summary>
        /// Calling this more than once has no effect after the first call. It cancels any load in
        /// flight and unloads the loaded tree.
        /// </summary>
        public void Discard()
        {
            if (IsDiscarded)
                return;
            discardTokenSource?.Cancel();
            discardTokenSource?.Dispose();
            discardTokenSource = null;
            if (rootNode != null)
                rootNode.Unload();
            IsDiscarded = true;
        }

        internal ModelNode GetModel() {
            return rootNode;
        }

        internal DataSource GetSource() {
            return source;
        }
        internal void EnqueueRender(ModelBundle bundle) {
            if (IsDiscarded)return;
            // Instantiates right away rather than queueing, and does nothing once the model is
            // discarded.
            bundle.Node.Instantiate(bundle,GeometryTransform,material,transparentMaterial,materialFlags,UseOcclusionCulling);
        }
        
        public static async Task<UnityEngine.Mesh> FetchColliderMesh(string url) {
            var bytes=await DownloadCollider(url);
            var container = new BoundingBox(0f,0f,0f,1f,1f,2f);
            // Decodes with a fixed BoundingBox and no cancellation; only positions and triangles
            // are copied to the mesh.
            var meshData=await ColliderLoader.DecodeAsync(bytes,container,default(CancellationToken));
            var mesh = new UnityEngine.Mesh();
            // The index format must be widened before triangles are assigned when there are more
            // than 65535 vertices.
            if (meshData.Vertices!=null&&meshData.Vertices.Length>ushort.MaxValue) 
                mesh.indexFormat=UnityEngine.Rendering.IndexFormat.UInt32; 
            mesh.vertices=meshData.Vertices;
            mesh.triangles=meshData.Triangles;
            return mesh;
        }
        public static async Task<byte[]> DownloadCollider (string url) {
            using (UnityWebRequest unityWebRequest = new UnityWebRequest (url, StringResources.DecodedString186(), new DownloadHandlerBuffer (), null)) {
                await unityWebRequest.SendWebRequest ();
                // Returns null when the request reports an error, so callers must handle a null
                // array.
                byte[] data = unityWebRequest.error == null ? unityWebRequest.downloadHandler.data : null;
                return data;
            }
        }

        internal bool HasValidUrl() {
            return !string.IsNullOrWhiteSpace(url);
        }
        /// <summary>
        /// Raised once after the initial bundles are instantiated.
        /// </summary>
        public Action OnLoadSuccess { get; set; }

        public Action<Exception> OnLoadFail { get; set; }
    }
}
