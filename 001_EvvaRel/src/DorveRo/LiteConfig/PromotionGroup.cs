/*
 * Reads and builds a FlatBuffers table of three string fields in slots 0 to 2. Each string getter
 * decodes UTF-8 from the shared buffer and yields null when its field was not written; the
 * Get...Bytes methods return the raw bytes instead. Create the strings with builder.CreateString
 * before the table is started, then add their offsets between StartPromotionGroup and
 * EndPromotionGroup.
 */
namespace DorveRo.LiteConfig {

using System;
using FlatBuffers;

/// <summary>
/// One group of a timed promotion: the bundle it offers and its subtitle.
/// </summary>
public sealed class PromotionGroup : Table {
  public static PromotionGroup GetRootAsPromotionGroup(ByteBuffer _bb) { return GetRootAsPromotionGroup(_bb, new PromotionGroup()); }
  public static PromotionGroup GetRootAsPromotionGroup(ByteBuffer _bb, PromotionGroup obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public PromotionGroup __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
  /// <summary>
  /// __string follows the offset stored in the field to a length-prefixed UTF-8 string and decodes
  /// it again on every read, so keep the result when reading it in a loop.
  /// </summary>
  public string GroupId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  /// <summary>
  /// Null when the field was not written.
  /// </summary>
  public ArraySegment<byte>? GetGroupIdBytes() { return __vector_as_arraysegment(4); }
  public string BundleId { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetBundleIdBytes() { return __vector_as_arraysegment(6); }
  public string SubtitleText { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetSubtitleTextBytes() { return __vector_as_arraysegment(8); }

  public static Offset<PromotionGroup> CreatePromotionGroup(FlatBufferBuilder builder,
      StringOffset GroupIdOffset = default(StringOffset),
      StringOffset BundleIdOffset = default(StringOffset),
      StringOffset SubtitleTextOffset = default(StringOffset)) {
    builder.StartObject(3);
    PromotionGroup.AddSubtitleText(builder, SubtitleTextOffset);
    PromotionGroup.AddBundleId(builder, BundleIdOffset);
    PromotionGroup.AddGroupId(builder, GroupIdOffset);
    return PromotionGroup.EndPromotionGroup(builder);
  }

  public static void StartPromotionGroup(FlatBufferBuilder builder) { builder.StartObject(3); }
  /// <summary>
  /// A default StringOffset has Value 0, so the field is skipped and GroupId reads as null.
  /// </summary>
  public static void AddGroupId(FlatBufferBuilder builder, StringOffset GroupIdOffset) { builder.AddOffset(0, GroupIdOffset.Value, 0); }
  public static void AddBundleId(FlatBufferBuilder builder, StringOffset BundleIdOffset) { builder.AddOffset(1, BundleIdOffset.Value, 0); }
  public static void AddSubtitleText(FlatBufferBuilder builder, StringOffset SubtitleTextOffset) { builder.AddOffset(2, SubtitleTextOffset.Value, 0); }
  public static Offset<PromotionGroup> EndPromotionGroup(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<PromotionGroup>(o);
  }
};


}
