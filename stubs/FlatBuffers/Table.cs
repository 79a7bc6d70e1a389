// Stands in for the FlatBuffers C# runtime's old class-based Table (namespace FlatBuffers) that the
// generated DorveRo.LiteConfig tables derive from. Each read is handed on to the served
// Google.FlatBuffers.Table struct over the same buffer and position.
using System;

namespace FlatBuffers
{
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;

        public ByteBuffer ByteBuffer { get { return bb; } }

        private Google.FlatBuffers.Table Reader { get { return new Google.FlatBuffers.Table(bb_pos, bb); } }

        /// <summary>Offset of the field at vtableOffset from the table start, or 0 when absent.</summary>
        protected int __offset(int vtableOffset) { return Reader.__offset(vtableOffset); }

        protected int __indirect(int offset) { return Reader.__indirect(offset); }

        protected string __string(int offset) { return Reader.__string(offset); }

        protected int __vector_len(int offset) { return Reader.__vector_len(offset); }

        protected int __vector(int offset) { return Reader.__vector(offset); }

        protected ArraySegment<byte>? __vector_as_arraysegment(int offset) { return Reader.__vector_as_arraysegment(offset); }

        /// <summary>True when the buffer carries the given four-character file identifier.</summary>
        public static bool __has_identifier(ByteBuffer bb, string ident)
        {
            return Google.FlatBuffers.Table.__has_identifier(bb, ident);
        }
    }
}
