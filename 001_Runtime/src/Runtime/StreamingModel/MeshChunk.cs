/*
 * Holds raw mesh bytes with their vertex count, index count and stride.
 */
namespace ModelLoading
{
    internal class MeshChunk
    {
        public byte[] Payload;
        public int VertexCount;
        public int IndexCount;
        public int Stride;
    }
}
