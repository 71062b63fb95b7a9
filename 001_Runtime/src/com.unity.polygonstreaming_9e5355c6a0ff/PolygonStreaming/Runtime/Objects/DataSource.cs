using System.Threading.Tasks;

namespace ModelLoading
{
    abstract class DataSource
    {
        private string m_Uri;
        private bool m_Cached;

        public abstract Task<byte[]> ReadRange(long offset, long length, System.Threading.CancellationToken token);

        public string Path
        {
            get => m_Uri;
            protected set => m_Uri = value;
        }

        public virtual void Close()
        {
        }

        public bool IsLoaded
        {
            get => m_Cached;
            protected set => m_Cached = value;
        }
    }
}
