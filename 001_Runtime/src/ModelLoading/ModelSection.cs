/*
 * Holds one section table entry and converts it implicitly to an AssetLocation. The section's
 * index becomes Type, and its length fills both Count and DataSize. GetEnd gives the first byte
 * after the section; offset 40 with length 10 gives 50.
 */
namespace ModelLoading
{
    /// <summary>One entry of a model container's section table.</summary>
    internal class ModelSection
    {
        public string Name;
        public long Offset;
        public long Length;
        public bool IsCompressed;
        public int Index;

        public long GetEnd()
        {
            return Offset + Length;
        }

        public static implicit operator AssetLocation(ModelSection section)
        {
            return new AssetLocation
            {
                Offset = section.Offset,
                Count = section.Length,
                Type = section.Index,
                Path = section.Name,
                DataSize = section.Length
            };
        }
    }
}
