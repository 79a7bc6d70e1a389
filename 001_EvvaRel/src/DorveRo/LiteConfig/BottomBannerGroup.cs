/*
 * Reads and writes one banner group: GroupId and BundleId strings plus a 16-bit Recurs count.
 * Tables are normally reached through BottomBanner.GetGroups and read lazily from the shared
 * buffer. Each getter looks up its vtable slot again on every call. To write a group, both strings
 * must exist before CreateBottomBannerGroup or StartBottomBannerGroup is called.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class BottomBannerGroup : Table {
        public static BottomBannerGroup GetRootAsBottomBannerGroup(ByteBuffer _bb) { return GetRootAsBottomBannerGroup(_bb, new BottomBannerGroup()); }
        public static BottomBannerGroup GetRootAsBottomBannerGroup(ByteBuffer _bb, BottomBannerGroup obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public BottomBannerGroup __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public string GroupId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetGroupIdBytes() { return __vector_as_arraysegment(4); }
        public string BundleId { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetBundleIdBytes() { return __vector_as_arraysegment(6); }
        /// <summary>
        /// Slot 8 holds field 2, read as a 2-byte value. A missing field and a stored 0 both yield
        /// 0.
        /// </summary>
        public short Recurs { get { int o = __offset(8); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }

        public static Offset<BottomBannerGroup> CreateBottomBannerGroup(FlatBufferBuilder builder,
            StringOffset GroupIdOffset = default(StringOffset),
            StringOffset BundleIdOffset = default(StringOffset),
            short Recurs = 0) {
            // The 4-byte string offsets go in before the 2-byte Recurs, which keeps the wider
            // fields together and limits alignment padding.
            builder.StartObject(3);
            BottomBannerGroup.AddBundleId(builder, BundleIdOffset);
            BottomBannerGroup.AddGroupId(builder, GroupIdOffset);
            BottomBannerGroup.AddRecurs(builder, Recurs);
            return BottomBannerGroup.EndBottomBannerGroup(builder);
        }

        public static void StartBottomBannerGroup(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddGroupId(FlatBufferBuilder builder, StringOffset GroupIdOffset) { builder.AddOffset(0, GroupIdOffset.Value, 0); }
        public static void AddBundleId(FlatBufferBuilder builder, StringOffset BundleIdOffset) { builder.AddOffset(1, BundleIdOffset.Value, 0); }
        /// <summary>
        /// Because the default is 0, AddRecurs(builder, 0) writes nothing unless the builder forces
        /// defaults, and the reader falls back to 0.
        /// </summary>
        public static void AddRecurs(FlatBufferBuilder builder, short Recurs) { builder.AddShort(2, Recurs, 0); }
        public static Offset<BottomBannerGroup> EndBottomBannerGroup(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<BottomBannerGroup>(o);
        }
    };
}
