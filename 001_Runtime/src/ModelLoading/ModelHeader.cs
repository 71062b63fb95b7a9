namespace ModelLoading
{
    /// <summary>The fixed header at the start of a model container.</summary>
    internal struct ModelHeader
    {
        /// <summary>16 hex characters taken from MD5 of the model's hash code.</summary>
        public string Checksum;
        public uint Version;
        public long SectionTableOffset;
        public long SectionTableLength;
    }
}
