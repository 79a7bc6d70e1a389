// Stands in for the FlatBuffers C# runtime's old FlatBufferBuilder (namespace FlatBuffers, with
// StartObject/EndObject and its own offset types) that the generated DorveRo.LiteConfig tables
// call. The building is done by the served Google.FlatBuffers.FlatBufferBuilder.
namespace FlatBuffers
{
    public class FlatBufferBuilder : Google.FlatBuffers.FlatBufferBuilder
    {
        /// <summary>Builds into a FlatBuffers.ByteBuffer, which grows in place as the data grows.</summary>
        public FlatBufferBuilder(int initialSize) : base(new ByteBuffer(initialSize < 1 ? 1 : initialSize)) { }

        public void StartObject(int numfields) { StartTable(numfields); }

        public int EndObject() { return EndTable(); }

        public new VectorOffset EndVector() { return new VectorOffset(base.EndVector().Value); }

        public new StringOffset CreateString(string s) { return new StringOffset(base.CreateString(s).Value); }

        /// <summary>The finished buffer, positioned at its root.</summary>
        public new ByteBuffer DataBuffer { get { return (ByteBuffer)base.DataBuffer; } }
    }
}
