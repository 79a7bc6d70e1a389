/*
 * Reads and writes a wheel table in a FlatBuffers byte buffer that holds two time strings and a
 * vector of BonusWheelWedgeData tables. A reader finds the root with GetRootAsBonusWheel. Each
 * property then looks its field up through the table's vtable and returns null or zero when that
 * field was not written. A writer must build both strings and the wedge vector first. It then
 * calls CreateBonusWheel, or StartBonusWheel followed by the Add methods and EndBonusWheel, and
 * uses the returned offset as the buffer root or inside a parent table.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class BonusWheel : Table {
        public static BonusWheel GetRootAsBonusWheel(ByteBuffer _bb) { return GetRootAsBonusWheel(_bb, new BonusWheel()); }
        /// <summary>
        /// The four bytes at Position hold the root offset relative to Position, so adding Position
        /// gives the table start. Passing an existing obj lets a caller reuse one instance instead
        /// of allocating a new one.
        /// </summary>
        public static BonusWheel GetRootAsBonusWheel(ByteBuffer _bb, BonusWheel obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public BonusWheel __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Vtable slot 4 holds field 0. A zero lookup means the string was never added, so null is
        /// returned.
        /// </summary>
        public string StartTime { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetStartTimeBytes() { return __vector_as_arraysegment(4); }
        public string EndTime { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetEndTimeBytes() { return __vector_as_arraysegment(6); }
        public BonusWheelWedgeData GetWedges(int j) { return GetWedges(new BonusWheelWedgeData(), j); }
        /// <summary>
        /// Each wedge element is a 4-byte relative offset, so element j sits at the vector start
        /// plus j*4 (j=2 reads 8 bytes in), and __indirect follows it to the wedge table. j is not
        /// range-checked, so keep it below WedgesLength.
        /// </summary>
        public BonusWheelWedgeData GetWedges(BonusWheelWedgeData obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
        public int WedgesLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }

        public static Offset<BonusWheel> CreateBonusWheel(FlatBufferBuilder builder,
            StringOffset StartTimeOffset = default(StringOffset),
            StringOffset EndTimeOffset = default(StringOffset),
            VectorOffset WedgesOffset = default(VectorOffset)) {
            // All three fields are 4-byte offsets, so adding them in reverse id order leaves the
            // layout size unchanged. A default offset of 0 equals the default passed to AddOffset,
            // so that field is left out.
            builder.StartObject(3);
            BonusWheel.AddWedges(builder, WedgesOffset);
            BonusWheel.AddEndTime(builder, EndTimeOffset);
            BonusWheel.AddStartTime(builder, StartTimeOffset);
            return BonusWheel.EndBonusWheel(builder);
        }

        public static void StartBonusWheel(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddStartTime(FlatBufferBuilder builder, StringOffset StartTimeOffset) { builder.AddOffset(0, StartTimeOffset.Value, 0); }
        public static void AddEndTime(FlatBufferBuilder builder, StringOffset EndTimeOffset) { builder.AddOffset(1, EndTimeOffset.Value, 0); }
        public static void AddWedges(FlatBufferBuilder builder, VectorOffset WedgesOffset) { builder.AddOffset(2, WedgesOffset.Value, 0); }
        /// <summary>
        /// The builder writes back to front, so walking data from last to first leaves data[0] as
        /// element 0 of the finished vector.
        /// </summary>
        public static VectorOffset CreateWedgesVector(FlatBufferBuilder builder, Offset<BonusWheelWedgeData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void StartWedgesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
        public static Offset<BonusWheel> EndBonusWheel(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<BonusWheel>(o);
        }
    };
}
