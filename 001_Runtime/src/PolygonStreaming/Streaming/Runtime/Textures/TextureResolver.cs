/*
 * Shares one downloaded texture among several holders by counting references. AcquireAsync either
 * waits for a load already running or starts LoadWithRetryAsync. That method calls
 * LoadTextureAsync up to Retries times to fetch bytes from the CachingDownloader and decode them
 * by the path's extension. Each successful acquire raises the count, and Release lowers it; at
 * zero, Dispose destroys the texture and sets the state back to Released, so the next acquire
 * loads again. The finalizer queues destruction of a still-held texture onto the main thread and
 * cancels any pending load.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using UnityEngine;

using Valsafen;
using Localization;

namespace ModelLoading
{
    internal class TextureLease : IDisposable
    {
        public AssetLocation Request { get; private set; }
        public string        Path    { get; private set; } = null;

        public bool Linear { get; private set; } = false;
        /// <summary>
        /// Linked into every AcquireAsync token, so cancelling it from the finalizer stops loads
        /// that are still running for this lease.
        /// </summary>
        protected CancellationTokenSource myCancellationSource = null;
        protected Task              myLoadTask = null;

        protected const int Retries = 2;

        private LoadState myState;
        protected Texture2D myResult;

        protected readonly System.Object      myReferenceCountLock = new System.Object();
        protected readonly SemaphoreSlim      mySemaphore          = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        protected readonly Valsafen.AsyncCounter   myReferenceCount     = new Valsafen.AsyncCounter();

        protected static readonly TimeSpan TimeToDelete = TimeSpan.FromSeconds(WebAssetCache.requestTimeoutSeconds * 2);

        public TextureLease(string path, AssetLocation request)
        {
            Request = request;
            Path    = path;

            myCancellationSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Finalizers run off the main thread, so the texture is captured in a local and destroyed
        /// through the main-thread queue instead of here. Any exception from that destroy is
        /// swallowed.
        /// </summary>
        ~TextureLease()
        {
            if(myReferenceCount.Count > 0 || myState == LoadState.Loaded)
            {
                var dest = myResult;
                
                PlayerLoopUpdater.MainThreadFunctionCallbacks?.QueueMainThreadFunctionCall( () => 
                {
                    try { UnityEngine.Object.DestroyImmediate(dest); } 
                    catch
                    {

                    }
                });
            }

            myCancellationSource?.Cancel();
            myCancellationSource?.Dispose();
            myCancellationSource = null;
        }

        public void SetLinear(bool linear)
        {
            Linear = linear;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool EndsWith( string path, string check, string extra )
        {
            // zero alloc!
            if( path == null || path.Length < 3 ) return false;

            System.ReadOnlySpan<char> pathEnd = path.AsSpan(start: path.Length-3 );

            // The length guard keeps AsSpan from getting a negative start on a path of exactly
            // three characters.
            if( path.Length >= 4 && path.AsSpan( start: path.Length-4 ).SequenceEqual(extra.AsSpan()) )
                return true;

            return pathEnd.EndsWith(check.AsSpan());
        }

        internal enum ImageFormat
        {
            Unknown = 0,
            Jpeg = 1,
            Png = 2
        }

        private enum LoadState
        {
            Released = 0,
            Loading = 1,
            Loaded = 2
        }

        /// <summary>
        /// The Jpeg test runs first, so a path that would pass both tests reports Jpeg.
        /// </summary>
        internal static ImageFormat DetectFormat(string path)
        {
            if( EndsWith(path, StringResources.DecodedString137(), StringResources.DecodedString138() ) )
                return ImageFormat.Jpeg;
            if( EndsWith(path, StringResources.DecodedString139(), StringResources.DecodedString140() ) )
                return ImageFormat.Png;

            return ImageFormat.Unknown;
        }

        /// <summary>
        /// Returns null if cancellation is seen after the download. Otherwise it picks the decoder
        /// from Request.Path, not the Path property, and throws for an Unknown format. Linear is
        /// inverted before it is passed to either loader.
        /// </summary>
        private async Task<Texture2D> LoadTextureAsync(CachingDownloader source, CancellationToken cancel)
        {
            var data = await source.RequestBytesFor(Request, Path).WithCancellation(cancel);
            if(cancel.IsCancellationRequested) return null;

            string path = Request.Path;

            Texture2D dest = null;
            var type = DetectFormat(path);

            try
            {
                switch (type)
                {
                    case ImageFormat.Jpeg:
                        dest = await TextureLoader.LoadKtxTextureAsync(data, !Linear, 0).WithCancellation(cancel);
                        break;
                    case ImageFormat.Png:
                        var chunk = await TextureLoader.LoadImageAsync(data, 3).WithCancellation(cancel);
                        dest = TextureLoader.CreateTexture(chunk, !Linear);
                        break;
                    default:
                        throw new ArgumentException(StringResources.DecodedString188() + Request.Path);
                }
            }
            finally
            {
                // A texture created after cancellation is destroyed at once, so a cancelled
                // request doesn't leave it alive.
                if(cancel.IsCancellationRequested)
                {
                    UnityEngine.Object.DestroyImmediate(dest);
                }
            }

            return dest;
        }

        /// <summary>
        /// A null result leads to another attempt, up to Retries (2) in all. An exception from
        /// LoadTextureAsync ends the loop and propagates once the finally block has run.
        /// </summary>
        private async Task LoadWithRetryAsync(CachingDownloader source, CancellationToken cancel)
        {
            try
            {
                myState = LoadState.Loading;

                for( int attempt = 0; attempt < Retries; attempt++ )
                {
                    myResult = await LoadTextureAsync(source, cancel);

                    if( myResult != null )
                    {
                        myState = LoadState.Loaded;
                        break;
                    }
                }
            }
            finally
            {
                // On cancellation or failure, any partial texture is destroyed and the state
                // returns to Released, so a later AcquireAsync starts a fresh load.
                if( cancel.IsCancellationRequested || myState != LoadState.Loaded )
                {
                    this.DisposeTexture();
                    myState = LoadState.Released;
                }
            }
        }

        /// <summary>
        /// Callers wait while another caller's load is running, then reuse the loaded texture or
        /// start their own load. Only the paths that reach the lock raise the count, so each
        /// non-null result must be paired with exactly one Release.
        /// </summary>
        public async Task<Texture2D> AcquireAsync(CachingDownloader source, CancellationToken cancel)
        {
            using( var linked = CancellationTokenSource.CreateLinkedTokenSource(cancel, myCancellationSource.Token) )
            {
                var token = linked.Token;

                while( myState == LoadState.Loading && myLoadTask != null )
                {
                    await myLoadTask.WithCancellation( token );
                }

                if( myState == LoadState.Released )
                {
                    myLoadTask = LoadWithRetryAsync(source, token);
                    await myLoadTask;

                    if( myState != LoadState.Loaded )
                        return null;
                }

                lock( myReferenceCountLock )
                {
                    myReferenceCount.Increment();
                }

                return myResult;
            }
        }

        /// <summary>
        /// Each call undoes one successful AcquireAsync. When Decrement leaves the count at zero or
        /// below, the texture is destroyed and the lease is reset.
        /// </summary>
        public void Release()
        {
            // A count that is already negative is not decremented; the lease is disposed at once.
            if( myReferenceCount.Count < 0 )
            {
                Dispose();
                return;
            }

            lock( myReferenceCountLock )
            {
                if( myReferenceCount.Decrement() > 0 ) return;

                Dispose();
            }
        }

        private void DisposeTexture()
        {
            // In Unity, Destroy defers removal to the end of the frame in play mode. In edit mode
            // DestroyImmediate is required instead.
            if( UnityEngine.Application.isPlaying )
                UnityEngine.Object.Destroy(myResult);
            else
                UnityEngine.Object.DestroyImmediate(myResult);
            
            myResult = null;
        }

        private void DisposeInternal(bool invalidateData)
        {
            if(invalidateData)
            {
                this.DisposeTexture();

                // Clearing the count lets a reload after disposal start counting holders from
                // zero.
                myReferenceCount.Reset();
                myState = LoadState.Released;
            }
        }

        public void Dispose()
        {
            this.DisposeInternal(invalidateData:true);
        }
    }
}
