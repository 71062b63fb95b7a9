/*
 * Abstract base for byte sources: subclasses implement ReadRange, set the path and IsLoaded flag
 * through the protected setters, and Close by default finishes at once with true.
 */
using System.Threading.Tasks;

namespace ModelLoading
{
    abstract class DataSource
    {
        private string m_Uri;
        private bool m_Cached;

        public abstract Task<byte[]> ReadRange(long offset, long length, System.Threading.CancellationToken token);

        public string Path()
        {
            return m_Uri;
        }

        protected void SetPath(string value)
        {
            m_Uri = value;
        }

        public virtual Task<bool> Close()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// CachingDownloader reads this to decide whether the disk cache is consulted.
        /// </summary>
        public bool IsLoaded
        {
            get => m_Cached;
            protected set => m_Cached = value;
        }

        protected void SetIsLoaded(bool value)
        {
            IsLoaded = value;
        }
    }
}
