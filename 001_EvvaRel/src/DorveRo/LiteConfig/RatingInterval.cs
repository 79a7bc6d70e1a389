/*
 * Reads and builds a FlatBuffers table holding a string in slot 0 and a float in slot 1. Getters
 * look each field up through the vtable, so an unwritten Event reads as null and an unwritten
 * Recurs as 0. Build the Event string first, then add both fields between StartRatingInterval and
 * EndRatingInterval.
 */
namespace DorveRo.LiteConfig {

using System;
using FlatBuffers;

/// <summary>
/// When to ask for a rating: the win event name and how many recur units to wait (negative: never again).
/// </summary>
public sealed class RatingInterval : Table {
  public static RatingInterval GetRootAsRatingInterval(ByteBuffer _bb) { return GetRootAsRatingInterval(_bb, new RatingInterval()); }
  public static RatingInterval GetRootAsRatingInterval(ByteBuffer _bb, RatingInterval obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RatingInterval __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
  public string Event { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetEventBytes() { return __vector_as_arraysegment(4); }
  /// <summary>
  /// Read as a 4-byte little-endian float. The result is 0 both when the field is absent and when 0
  /// was written, since AddRecurs omits a value equal to its default.
  /// </summary>
  public float Recurs { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0.0f; } }

  public static Offset<RatingInterval> CreateRatingInterval(FlatBufferBuilder builder,
      StringOffset EventOffset = default(StringOffset),
      float Recurs = 0.0f) {
    builder.StartObject(2);
    RatingInterval.AddRecurs(builder, Recurs);
    RatingInterval.AddEvent(builder, EventOffset);
    return RatingInterval.EndRatingInterval(builder);
  }

  public static void StartRatingInterval(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddEvent(FlatBufferBuilder builder, StringOffset EventOffset) { builder.AddOffset(0, EventOffset.Value, 0); }
  public static void AddRecurs(FlatBufferBuilder builder, float Recurs) { builder.AddFloat(1, Recurs, 0.0f); }
  public static Offset<RatingInterval> EndRatingInterval(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RatingInterval>(o);
  }
};


}
