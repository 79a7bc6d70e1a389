// Stands in for the FlatBuffers C# runtime's old class-based API (namespace FlatBuffers), which the
// generated DorveRo.LiteConfig tables are written against. The reading is done by the served
// Google.FlatBuffers package.
namespace FlatBuffers
{
    /// <summary>
    /// A byte buffer in the old namespace; it is a Google.FlatBuffers.ByteBuffer, so tables and
    /// builders read and write it through that package.
    /// </summary>
    public class ByteBuffer : Google.FlatBuffers.ByteBuffer
    {
        public ByteBuffer(byte[] buffer) : base(buffer) { }

        public ByteBuffer(byte[] buffer, int pos) : base(buffer, pos) { }

        public ByteBuffer(int size) : base(size) { }
    }
}
