namespace ModelLoading
{
    /// <summary>A byte range of a data source.</summary>
    struct FileRequest
    {
        public long Offset;
        public long Count;

        public FileRequest(long offset, long count)
        {
            Offset = offset;
            Count = count;
        }
    }
}
