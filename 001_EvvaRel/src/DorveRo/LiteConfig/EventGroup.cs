/*
 * Reads and writes one event group: seven strings (ids, title, subtitle and three call-to-action
 * values) and a 16-bit Recurs count. Instances are normally positioned by EventBlocker.GetGroups.
 * Every getter re-reads the vtable on each call, so values are decoded from the shared buffer
 * rather than cached. Field ids 0 to 7 occupy vtable slots 4 to 18. To write a group, create all
 * needed strings first, then call CreateEventGroup, whose defaults leave unused fields out, or
 * Start, the Add methods and End.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class EventGroup : Table {
        public static EventGroup GetRootAsEventGroup(ByteBuffer _bb) { return GetRootAsEventGroup(_bb, new EventGroup()); }
        public static EventGroup GetRootAsEventGroup(ByteBuffer _bb, EventGroup obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public EventGroup __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Slot 4 holds field 0. null comes back when GroupId was not added.
        /// </summary>
        public string GroupId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetGroupIdBytes() { return __vector_as_arraysegment(4); }
        public string BundleId { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetBundleIdBytes() { return __vector_as_arraysegment(6); }
        public string TitleText { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
        /// <summary>
        /// The byte accessors return the UTF-8 bytes in place and avoid a string allocation. Like
        /// the string getters, they return null for an absent field.
        /// </summary>
        public ArraySegment<byte>? GetTitleTextBytes() { return __vector_as_arraysegment(8); }
        public string SubtitleText { get { int o = __offset(10); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetSubtitleTextBytes() { return __vector_as_arraysegment(10); }
        public string CallToActionText { get { int o = __offset(12); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetCallToActionTextBytes() { return __vector_as_arraysegment(12); }
        public string CallToActionId { get { int o = __offset(14); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetCallToActionIdBytes() { return __vector_as_arraysegment(14); }
        /// <summary>
        /// Slot 16 holds field 6. Slots advance by 2 per field, so field n sits at 4 + 2n.
        /// </summary>
        public string CallToActionString { get { int o = __offset(16); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetCallToActionStringBytes() { return __vector_as_arraysegment(16); }
        /// <summary>
        /// Field 7, at slot 18, is the only scalar. A missing value and a stored 0 both read as 0.
        /// </summary>
        public short Recurs { get { int o = __offset(18); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }

        public static Offset<EventGroup> CreateEventGroup(FlatBufferBuilder builder,
            StringOffset GroupIdOffset = default(StringOffset),
            StringOffset BundleIdOffset = default(StringOffset),
            StringOffset TitleTextOffset = default(StringOffset),
            StringOffset SubtitleTextOffset = default(StringOffset),
            StringOffset CallToActionTextOffset = default(StringOffset),
            StringOffset CallToActionIdOffset = default(StringOffset),
            StringOffset CallToActionStringOffset = default(StringOffset),
            short Recurs = 0) {
            // StartObject(8) sizes the vtable for field ids 0 to 7. Every string offset passed in
            // must already exist in the builder.
            builder.StartObject(8);
            // Offsets are added from id 6 down to id 0, then the 2-byte Recurs last, which keeps
            // the 4-byte fields together ahead of the short.
            EventGroup.AddCallToActionString(builder, CallToActionStringOffset);
            EventGroup.AddCallToActionId(builder, CallToActionIdOffset);
            EventGroup.AddCallToActionText(builder, CallToActionTextOffset);
            EventGroup.AddSubtitleText(builder, SubtitleTextOffset);
            EventGroup.AddTitleText(builder, TitleTextOffset);
            EventGroup.AddBundleId(builder, BundleIdOffset);
            EventGroup.AddGroupId(builder, GroupIdOffset);
            EventGroup.AddRecurs(builder, Recurs);
            return EventGroup.EndEventGroup(builder);
        }

        public static void StartEventGroup(FlatBufferBuilder builder) { builder.StartObject(8); }
        /// <summary>
        /// Each Add method's first argument is the field id, and the reader finds that id at vtable
        /// slot 4 + 2*id. Id 1 here matches the BundleId getter's slot 6.
        /// </summary>
        public static void AddGroupId(FlatBufferBuilder builder, StringOffset GroupIdOffset) { builder.AddOffset(0, GroupIdOffset.Value, 0); }
        public static void AddBundleId(FlatBufferBuilder builder, StringOffset BundleIdOffset) { builder.AddOffset(1, BundleIdOffset.Value, 0); }
        public static void AddTitleText(FlatBufferBuilder builder, StringOffset TitleTextOffset) { builder.AddOffset(2, TitleTextOffset.Value, 0); }
        public static void AddSubtitleText(FlatBufferBuilder builder, StringOffset SubtitleTextOffset) { builder.AddOffset(3, SubtitleTextOffset.Value, 0); }
        public static void AddCallToActionText(FlatBufferBuilder builder, StringOffset CallToActionTextOffset) { builder.AddOffset(4, CallToActionTextOffset.Value, 0); }
        public static void AddCallToActionId(FlatBufferBuilder builder, StringOffset CallToActionIdOffset) { builder.AddOffset(5, CallToActionIdOffset.Value, 0); }
        public static void AddCallToActionString(FlatBufferBuilder builder, StringOffset CallToActionStringOffset) { builder.AddOffset(6, CallToActionStringOffset.Value, 0); }
        /// <summary>
        /// With a default of 0, a Recurs of 0 is left out of the table and the reader supplies 0
        /// again.
        /// </summary>
        public static void AddRecurs(FlatBufferBuilder builder, short Recurs) { builder.AddShort(7, Recurs, 0); }
        /// <summary>
        /// Must follow StartEventGroup and the Add calls. EndObject emits the vtable, and the
        /// returned offset is what EventBlocker.CreateGroupsVector expects.
        /// </summary>
        public static Offset<EventGroup> EndEventGroup(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<EventGroup>(o);
        }
    };
}
