/*
 * Holds the fixed length, four, of a buffer file identifier.
 */
namespace FlatBuffers
{
    public static class FlatBufferConstants
    {
        public const int FileIdentifierLength = 4;
    }
}
