/*
 * Reads and writes a banner table made of a PromoId string and a vector of BottomBannerGroup
 * tables. A reader gets the table with GetRootAsBottomBanner and walks the groups by index from 0
 * up to GroupsLength. The two-argument GetGroups lets it reuse one BottomBannerGroup object for
 * every group. A writer creates the PromoId string and each group first and packs the group
 * offsets with CreateGroupsVector. Only then does it open the table with StartBottomBanner or
 * CreateBottomBanner.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class BottomBanner : Table {
        public static BottomBanner GetRootAsBottomBanner(ByteBuffer _bb) { return GetRootAsBottomBanner(_bb, new BottomBanner()); }
        public static BottomBanner GetRootAsBottomBanner(ByteBuffer _bb, BottomBanner obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public BottomBanner __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public string PromoId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetPromoIdBytes() { return __vector_as_arraysegment(4); }
        public BottomBannerGroup GetGroups(int j) { return GetGroups(new BottomBannerGroup(), j); }
        /// <summary>
        /// Slot 6 holds field 1, and null comes back when no vector was written. Otherwise element
        /// j is found 4*j bytes into the vector and followed to its group table.
        /// </summary>
        public BottomBannerGroup GetGroups(BottomBannerGroup obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
        /// <summary>
        /// Returns 0 when the vector is absent, so a loop bounded by this value reads nothing.
        /// </summary>
        public int GroupsLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

        public static Offset<BottomBanner> CreateBottomBanner(FlatBufferBuilder builder,
            StringOffset PromoIdOffset = default(StringOffset),
            VectorOffset GroupsOffset = default(VectorOffset)) {
            // StartObject(2) sizes the vtable for exactly field ids 0 and 1, which are the ids
            // used by AddPromoId and AddGroups.
            builder.StartObject(2);
            BottomBanner.AddGroups(builder, GroupsOffset);
            BottomBanner.AddPromoId(builder, PromoIdOffset);
            return BottomBanner.EndBottomBanner(builder);
        }

        public static void StartBottomBanner(FlatBufferBuilder builder) { builder.StartObject(2); }
        public static void AddPromoId(FlatBufferBuilder builder, StringOffset PromoIdOffset) { builder.AddOffset(0, PromoIdOffset.Value, 0); }
        public static void AddGroups(FlatBufferBuilder builder, VectorOffset GroupsOffset) { builder.AddOffset(1, GroupsOffset.Value, 0); }
        public static VectorOffset CreateGroupsVector(FlatBufferBuilder builder, Offset<BottomBannerGroup>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        /// <summary>
        /// Use this to build the vector by hand. Add the numElems group offsets last-first, then
        /// close with builder.EndVector to get the VectorOffset.
        /// </summary>
        public static void StartGroupsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
        public static Offset<BottomBanner> EndBottomBanner(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<BottomBanner>(o);
        }
    };
}
