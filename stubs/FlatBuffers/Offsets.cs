// Stands in for the FlatBuffers C# runtime's old offset types (namespace FlatBuffers): the generated
// DorveRo.LiteConfig tables type them by their class-based tables, which Google.FlatBuffers'
// Offset<T> (T a struct) does not allow.
namespace FlatBuffers
{
    public struct Offset<T>
    {
        public int Value;
        public Offset(int value) { Value = value; }
    }

    public struct StringOffset
    {
        public int Value;
        public StringOffset(int value) { Value = value; }
    }

    public struct VectorOffset
    {
        public int Value;
        public VectorOffset(int value) { Value = value; }
    }
}
