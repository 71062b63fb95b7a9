/*
 * Loads a mesh and its material on demand from a CachingDownloader and shares them among holders
 * through a reference count. EnsureLoadedAsync links the caller's token with an instance-wide
 * source and waits for any load already running. When the asset is unloaded it starts
 * BeginLoadAsync, which fetches bytes, decodes them with ColliderLoader and builds the mesh, and
 * then counts a reference. Each successful call must be matched by Release, which disposes once
 * the count reaches zero. The remaining small classes expose DateTime.Now and Unity's frame delta
 * times through time-source types.
 */
using System;
using System.Buffers;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Valsafen;
using Unity.Burst;
using UnityEngine;
using UnityEngine.Profiling;

namespace ModelLoading
{
    class MeshAsset : IDisposable
    {
        private XrgcMaterial material;
        private string name;
        [SpecialName]
        private void SetName(string value)
        {
            name = value;
        }

        [SpecialName]
        public string GetName()
        {
            return name;
        }

        private AssetLocation location;
        [SpecialName]
        private void SetLocation(AssetLocation value)
        {
            location = value;
        }

        [SpecialName]
        public AssetLocation GetLocation()
        {
            return location;
        }

        /// <summary>
        /// Guards referenceCount so the increment in EnsureLoadedAsync and the
        /// decrement-then-dispose in Release do not interleave.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly SemaphoreSlim loadSemaphore = new SemaphoreSlim(1, 1);
        private readonly AsyncCounter referenceCount = new AsyncCounter();
        /// <summary>
        /// The in-flight load that concurrent callers wait on; it is cleared after success or when
        /// a failure leaves the state Unloaded.
        /// </summary>
        private Task loadTask;
        /// <summary>
        /// Linked into every EnsureLoadedAsync token; the finalizer cancels it so loads still tied
        /// to this asset stop.
        /// </summary>
        private CancellationTokenSource cancellationSource;
        /// <summary>
        /// Passed to ColliderLoader.DecodeAsync, so SetBounds has to run before a load starts.
        /// </summary>
        private Valsafen.BoundingBox bounds;

        public MeshAsset(string name, AssetLocation location)
        {
            SetLocation(location);
            SetName(name);
            cancellationSource = new CancellationTokenSource();
        }

        /// <summary>
        /// When holders remain or a mesh is loaded, destruction is queued through
        /// QueueMainThreadFunctionCall rather than done on the finalizer thread, and any exception
        /// it throws is swallowed.
        /// </summary>
        ~MeshAsset()
        { 
            if (referenceCount.Count > 0 || state == LoadState.Loaded)
            {
                // Copied to a local so the queued lambda holds only the mesh, not the asset.
                var meshToDestroy = mesh;
                PlayerLoopUpdater.MainThreadFunctionCallbacks?.QueueMainThreadFunctionCall(() =>
                {
                    try
                    {
                        UnityEngine.Object.DestroyImmediate(meshToDestroy);
                    }
                    catch
                    {
                    }
                });
            }

            cancellationSource?.Cancel();
            cancellationSource?.Dispose();
            cancellationSource = null;
        }

        [UsedImplicitly]
        public void SetBounds(BoundingBox value)
        {
            bounds = value;
        }

        enum LoadState
        {
            Unloaded,
            Loading,
            Loaded
        }

        /// <summary>
        /// Goes from Unloaded to Loading in BeginLoadAsync and to Loaded on success; it returns to
        /// Unloaded on cancellation or Dispose.
        /// </summary>
        private LoadState state = LoadState.Unloaded;
        private Mesh mesh;

        static System.TimeSpan requestTimeout = System.TimeSpan.FromSeconds(WebAssetCache.requestTimeoutSeconds * 2);

        /// <summary>
        /// Checks the token after each awaited step so that a cancellation arriving mid-step stops
        /// the next step; WithCancellation only abandons the wait, and the download continues.
        /// </summary>
        private async Task<Tuple<Mesh, XrgcMaterial>> FetchMeshAsync(CachingDownloader source, CancellationToken cancellationToken)
        {
            XrgcMaterial loadedMaterial = null;
            Mesh loadedMesh = null;

            try
            {
                var bytesTask = source.RequestBytesFor(GetLocation(), GetName());
                byte[] bytes = await bytesTask.WithCancellation(cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                MeshData2 meshData = await ColliderLoader.DecodeAsync(bytes, bounds, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                loadedMesh = MeshConverter.CreateMeshFromData(meshData);
                loadedMaterial = meshData.Material;
            }
            finally
            {
                if (cancellationToken.IsCancellationRequested && loadedMaterial != null)
                {
                    UnityEngine.Object.DestroyImmediate(loadedMesh);
                    loadedMaterial = null;
                }
            }

            return Tuple.Create(loadedMesh, loadedMaterial);
        }

        /// <summary>
        /// Returns the mesh and material and takes one reference, or returns null when cancelled or
        /// when the load did not reach Loaded; exceptions from the load are rethrown.
        /// </summary>
        public async Task<Tuple<Mesh, XrgcMaterial>> EnsureLoadedAsync([NotNull] CachingDownloader source, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationSource.Token);
            cancellationToken = linkedSource.Token;
            // Another call's load is in progress, so this call waits for it instead of starting a
            // second load.
            if (state != LoadState.Loaded && loadTask != null)
            {
                await loadTask.WithCancellation(cancellationToken);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }


            try
            {
                if (state == LoadState.Unloaded)
                {
                    // The task is stored before awaiting so that concurrent callers find it at the
                    // check above.
                    loadTask = BeginLoadAsync(source, cancellationToken);
                    await loadTask;
                    if (state != LoadState.Loaded)
                    {
                        return null;
                    }

                    loadTask = null;
                }
            }
            catch (Exception)
            {
                // If the failure left the asset Unloaded, the task is forgotten so a later call
                // starts a fresh load.
                if (state == LoadState.Unloaded)
                {
                    loadTask = null;
                }
                throw;
            }


            // The asset is still not loaded while this call is live, so the method starts over,
            // which waits for or begins a load.
            if (!cancellationToken.IsCancellationRequested && state != LoadState.Loaded)
            {
                var result = await EnsureLoadedAsync(source, cancellationToken);
                return result;
            }

            if (state == LoadState.Loaded)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                lock (syncRoot)
                {
                    referenceCount.Increment();
                }

                return Tuple.Create(mesh, material);
            }

            return null;
        }

        /// <summary>
        /// The finally block destroys any mesh held and resets the state to Unloaded whenever the
        /// token is cancelled, even if the fetch itself completed.
        /// </summary>
        private async Task BeginLoadAsync(CachingDownloader source, CancellationToken cancellationToken)
        {
            try
            {
                state = LoadState.Loading;
                var result = await FetchMeshAsync(source, cancellationToken);
                if (result == null)
                {
                    throw new OperationCanceledException();
                }

                mesh = result.Item1;
                material = result.Item2;
                state = LoadState.Loaded;
            }
            finally
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    DestroyMesh();
                    state = LoadState.Unloaded;
                }
            }
        }

        /// <summary>
        /// Example: two successful EnsureLoadedAsync calls give a count of 2; the first Release
        /// leaves 1 and returns, and the second reaches 0 and disposes. A negative count disposes
        /// without decrementing.
        /// </summary>
        public void Release()
        {
            if (referenceCount.Count < 0)
            {
                Dispose();
                return;
            }

            lock (syncRoot)
            {
                if (referenceCount.Decrement() > 0)
                {
                    return;
                }

                Dispose();
            }
        }

        private void DestroyMesh()
        {
            // On managed thread 1 in play mode, Destroy defers removal to the end of the frame;
            // otherwise DestroyImmediate removes the mesh at once.
            if (Thread.CurrentThread.ManagedThreadId == 1 &&
                Application.isPlaying)
            {
                UnityEngine.Object.Destroy(mesh);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(mesh);
            }

            material = null;
            mesh = null;
        }

        /// <summary>
        /// Called with false, it does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            DestroyMesh();

            // The count is reset so that the next load starts with zero holders.
            referenceCount.Reset();
            state = LoadState.Unloaded;
        }

        [UsedImplicitly]
        public void Dispose()
        {
            Dispose(true);
        }
    }

    internal class LoadCancelledException : Exception
    {
    }

    class WallClock : TimeSource
    {
        [SpecialName]
        public DateTime Now()
        {
            return DateTime.Now;
        }
    }


    /// <summary>
    /// Returns Unity's per-frame delta, which is scaled by Time.timeScale.
    /// </summary>
    internal class DeltaTimeSource : FloatTimeSource
    {
        [SpecialName]
        public float DeltaTime()
        {
            return Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns the frame delta without timeScale applied.
    /// </summary>
    internal class UnscaledDeltaTimeSource : FloatTimeSource
    {
        [SpecialName]
        public float UnscaledDeltaTime()
        {
            return Time.unscaledDeltaTime;
        }
    }
}
