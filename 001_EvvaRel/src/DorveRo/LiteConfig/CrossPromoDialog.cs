/*
 * Reads and writes a promo dialog table: a vector of Info tables followed by BundleId and PromoId
 * strings. Info is field 0, so its vector offset sits in vtable slot 4, and the two strings sit in
 * slots 6 and 8. Reading starts from GetRootAsCrossPromoDialog or an enclosing table, then calls
 * GetInfo for each index below InfoLength. Writing requires the Info vector and both strings to be
 * built before the table is started. CreateCrossPromoDialog, or the Start, Add and End sequence,
 * then records their offsets.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class CrossPromoDialog : Table {
        public static CrossPromoDialog GetRootAsCrossPromoDialog(ByteBuffer _bb) { return GetRootAsCrossPromoDialog(_bb, new CrossPromoDialog()); }
        public static CrossPromoDialog GetRootAsCrossPromoDialog(ByteBuffer _bb, CrossPromoDialog obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public CrossPromoDialog __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public Info GetInfo(int j) { return GetInfo(new Info(), j); }
        /// <summary>
        /// There is no range check, so j must lie in 0..InfoLength-1. The element address is simply
        /// the vector start plus j*4, and __indirect follows whatever offset it finds there.
        /// </summary>
        public Info GetInfo(Info obj, int j) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
        public int InfoLength { get { int o = __offset(4); return o != 0 ? __vector_len(o) : 0; } }
        public string BundleId { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetBundleIdBytes() { return __vector_as_arraysegment(6); }
        public string PromoId { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetPromoIdBytes() { return __vector_as_arraysegment(8); }

        public static Offset<CrossPromoDialog> CreateCrossPromoDialog(FlatBufferBuilder builder,
            VectorOffset InfoOffset = default(VectorOffset),
            StringOffset BundleIdOffset = default(StringOffset),
            StringOffset PromoIdOffset = default(StringOffset)) {
            // Fields are added from the last id to the first. All three are 4-byte offsets, so the
            // order does not affect the layout size.
            builder.StartObject(3);
            CrossPromoDialog.AddPromoId(builder, PromoIdOffset);
            CrossPromoDialog.AddBundleId(builder, BundleIdOffset);
            CrossPromoDialog.AddInfo(builder, InfoOffset);
            return CrossPromoDialog.EndCrossPromoDialog(builder);
        }

        public static void StartCrossPromoDialog(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddInfo(FlatBufferBuilder builder, VectorOffset InfoOffset) { builder.AddOffset(0, InfoOffset.Value, 0); }
        /// <summary>
        /// Iterating in reverse offsets the builder growing downward, so data[0] becomes the
        /// element that GetInfo(0) returns. An empty array produces a zero-length vector.
        /// </summary>
        public static VectorOffset CreateInfoVector(FlatBufferBuilder builder, Offset<Info>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        public static void StartInfoVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
        public static void AddBundleId(FlatBufferBuilder builder, StringOffset BundleIdOffset) { builder.AddOffset(1, BundleIdOffset.Value, 0); }
        public static void AddPromoId(FlatBufferBuilder builder, StringOffset PromoIdOffset) { builder.AddOffset(2, PromoIdOffset.Value, 0); }
        /// <summary>
        /// EndObject writes the vtable and returns the table's position. That position is wrapped
        /// as a typed offset for use in a parent vector or as the buffer root.
        /// </summary>
        public static Offset<CrossPromoDialog> EndCrossPromoDialog(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<CrossPromoDialog>(o);
        }
    };
}
