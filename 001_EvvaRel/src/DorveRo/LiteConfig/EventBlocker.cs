/*
 * Reads and writes an event blocker table: a PromoId, a 16-bit Priority, a vector of EventGroup
 * tables and three per-store download URL strings. Field ids 0 to 5 map to vtable slots 4 through
 * 14 in steps of 2. Readers obtain the table with GetRootAsEventBlocker and iterate the groups up
 * to GroupsLength. Every absent string reads as null and an absent Priority reads as 0. Writers
 * build all strings and the group vector first, then open a six-slot table, add the fields and
 * finish with EndEventBlocker.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class EventBlocker : Table {
        public static EventBlocker GetRootAsEventBlocker(ByteBuffer _bb) { return GetRootAsEventBlocker(_bb, new EventBlocker()); }
        public static EventBlocker GetRootAsEventBlocker(ByteBuffer _bb, EventBlocker obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public EventBlocker __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public string PromoId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetPromoIdBytes() { return __vector_as_arraysegment(4); }
        /// <summary>
        /// Slot 6 holds field 1, read as 2 bytes. A stored 0 and a missing field cannot be told
        /// apart.
        /// </summary>
        public short Priority { get { int o = __offset(6); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }
        public EventGroup GetGroups(int j) { return GetGroups(new EventGroup(), j); }
        /// <summary>
        /// Slot 8 holds the group vector. Element j is the 4-byte offset at the vector start plus
        /// j*4, so j=3 reads 12 bytes in. j is not checked against GroupsLength.
        /// </summary>
        public EventGroup GetGroups(EventGroup obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
        public int GroupsLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
        /// <summary>
        /// Slot 10 holds field 3. The three URL getters at slots 10, 12 and 14 each return null on
        /// their own when their string was not added.
        /// </summary>
        public string DownloadIOSUrl { get { int o = __offset(10); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetDownloadIOSUrlBytes() { return __vector_as_arraysegment(10); }
        public string DownloadAndroidUrl { get { int o = __offset(12); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetDownloadAndroidUrlBytes() { return __vector_as_arraysegment(12); }
        public string DownloadAmazonUrl { get { int o = __offset(14); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetDownloadAmazonUrlBytes() { return __vector_as_arraysegment(14); }

        public static Offset<EventBlocker> CreateEventBlocker(FlatBufferBuilder builder,
            StringOffset PromoIdOffset = default(StringOffset),
            short Priority = 0,
            VectorOffset GroupsOffset = default(VectorOffset),
            StringOffset DownloadIOSUrlOffset = default(StringOffset),
            StringOffset DownloadAndroidUrlOffset = default(StringOffset),
            StringOffset DownloadAmazonUrlOffset = default(StringOffset)) {
            // StartObject(6) sizes the vtable for the six field ids, 0 to 5, used by the Add
            // methods.
            builder.StartObject(6);
            // The five 4-byte offsets are added before the 2-byte Priority so the short follows
            // the wider fields and padding stays small. Among the offsets, the order is reverse id
            // order.
            EventBlocker.AddDownloadAmazonUrl(builder, DownloadAmazonUrlOffset);
            EventBlocker.AddDownloadAndroidUrl(builder, DownloadAndroidUrlOffset);
            EventBlocker.AddDownloadIOSUrl(builder, DownloadIOSUrlOffset);
            EventBlocker.AddGroups(builder, GroupsOffset);
            EventBlocker.AddPromoId(builder, PromoIdOffset);
            EventBlocker.AddPriority(builder, Priority);
            return EventBlocker.EndEventBlocker(builder);
        }

        public static void StartEventBlocker(FlatBufferBuilder builder) { builder.StartObject(6); }
        public static void AddPromoId(FlatBufferBuilder builder, StringOffset PromoIdOffset) { builder.AddOffset(0, PromoIdOffset.Value, 0); }
        /// <summary>
        /// With 0 as the default, a Priority of 0 is skipped unless the builder is set to force
        /// defaults.
        /// </summary>
        public static void AddPriority(FlatBufferBuilder builder, short Priority) { builder.AddShort(1, Priority, 0); }
        public static void AddGroups(FlatBufferBuilder builder, VectorOffset GroupsOffset) { builder.AddOffset(2, GroupsOffset.Value, 0); }
        /// <summary>
        /// Writes the group offsets from last to first because the builder fills its buffer
        /// backwards, which leaves data[0] at index 0.
        /// </summary>
        public static VectorOffset CreateGroupsVector(FlatBufferBuilder builder, Offset<EventGroup>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
        /// <summary>
        /// For manual building: add numElems EventGroup offsets in reverse, then call
        /// builder.EndVector before StartEventBlocker.
        /// </summary>
        public static void StartGroupsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
        public static void AddDownloadIOSUrl(FlatBufferBuilder builder, StringOffset DownloadIOSUrlOffset) { builder.AddOffset(3, DownloadIOSUrlOffset.Value, 0); }
        public static void AddDownloadAndroidUrl(FlatBufferBuilder builder, StringOffset DownloadAndroidUrlOffset) { builder.AddOffset(4, DownloadAndroidUrlOffset.Value, 0); }
        public static void AddDownloadAmazonUrl(FlatBufferBuilder builder, StringOffset DownloadAmazonUrlOffset) { builder.AddOffset(5, DownloadAmazonUrlOffset.Value, 0); }
        /// <summary>
        /// Closes the table opened by StartEventBlocker. The returned offset is what a parent table
        /// or the buffer root refers to.
        /// </summary>
        public static Offset<EventBlocker> EndEventBlocker(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<EventBlocker>(o);
        }
    };
}
