namespace ModelLoading
{
    /// <summary>Where an asset's bytes lie in a model container; Type tells sections apart in the download cache key.</summary>
    internal struct AssetLocation
    {
        public long Offset;
        public long Count;
        public int Type;
        public string Path;
        public long DataSize;
    }
}
