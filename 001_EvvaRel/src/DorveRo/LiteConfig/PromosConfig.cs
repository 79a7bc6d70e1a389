/*
 * Gives typed access to a FlatBuffers table of eight fields, laid over a shared ByteBuffer: seven
 * vectors of child tables in slots 0 to 6 and a short in slot 7. Each getter finds its field
 * through the table's vtable and returns null, 0 or a zero length when the field was not written.
 * Building runs bottom-up. Every child table, and then every vector of their offsets, must be
 * finished before StartPromosConfig or CreatePromosConfig opens this table. EndPromosConfig closes
 * it and returns the offset that a parent or the buffer's finish call takes.
 */
namespace DorveRo.LiteConfig {

using System;
using FlatBuffers;

/// <summary>
/// The promotions part of the slots data model: timed promotions, banners, blockers, cross promos, low-funds bundles, local notifications, rating intervals and the coupon error limit.
/// </summary>
public sealed class PromosConfig : Table {
  public static PromosConfig GetRootAsPromosConfig(ByteBuffer _bb) { return GetRootAsPromosConfig(_bb, new PromosConfig()); }
  /// <summary>
  /// The caller's obj is pointed at the root; no new object is made here. The int at Position holds
  /// the root table's offset, counted from Position.
  /// </summary>
  public static PromosConfig GetRootAsPromosConfig(ByteBuffer _bb, PromosConfig obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public PromosConfig __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
  /// <summary>
  /// Allocates a fresh TimedPromotion on every call. In a loop over TimedPromotionsLength, the
  /// overload that takes obj lets one accessor be reused.
  /// </summary>
  public TimedPromotion GetTimedPromotions(int j) { return GetTimedPromotions(new TimedPromotion(), j); }
  /// <summary>
  /// Vtable offset 4 is slot 0. Each vector element is a 4-byte offset, so element j sits j * 4
  /// bytes past the vector's start and __indirect follows it to the child table; for j = 2 that is
  /// 8 bytes in. j must stay below TimedPromotionsLength. Null means the vector was never written.
  /// </summary>
  public TimedPromotion GetTimedPromotions(TimedPromotion obj, int j) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  /// <summary>
  /// Zero both when the vector is absent and when it was written empty, so callers cannot tell the
  /// two apart here.
  /// </summary>
  public int TimedPromotionsLength { get { int o = __offset(4); return o != 0 ? __vector_len(o) : 0; } }
  public BottomBanner GetBottomBanners(int j) { return GetBottomBanners(new BottomBanner(), j); }
  /// <summary>
  /// The same lookup as GetTimedPromotions, at vtable offset 6 (slot 1). The later accessors go on
  /// in steps of 2 bytes per slot, up to offset 16 for slot 6.
  /// </summary>
  public BottomBanner GetBottomBanners(BottomBanner obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int BottomBannersLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }
  public EventBlocker GetEventBlockers(int j) { return GetEventBlockers(new EventBlocker(), j); }
  public EventBlocker GetEventBlockers(EventBlocker obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int EventBlockersLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
  public CrossPromoDialog GetCrossPromos(int j) { return GetCrossPromos(new CrossPromoDialog(), j); }
  public CrossPromoDialog GetCrossPromos(CrossPromoDialog obj, int j) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int CrossPromosLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }
  public LowFundsBundle GetLowFundsBundles(int j) { return GetLowFundsBundles(new LowFundsBundle(), j); }
  public LowFundsBundle GetLowFundsBundles(LowFundsBundle obj, int j) { int o = __offset(12); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int LowFundsBundlesLength { get { int o = __offset(12); return o != 0 ? __vector_len(o) : 0; } }
  public LocalNotification GetLocalNotifications(int j) { return GetLocalNotifications(new LocalNotification(), j); }
  public LocalNotification GetLocalNotifications(LocalNotification obj, int j) { int o = __offset(14); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int LocalNotificationsLength { get { int o = __offset(14); return o != 0 ? __vector_len(o) : 0; } }
  public RatingInterval GetRatingIntervals(int j) { return GetRatingIntervals(new RatingInterval(), j); }
  public RatingInterval GetRatingIntervals(RatingInterval obj, int j) { int o = __offset(16); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int RatingIntervalsLength { get { int o = __offset(16); return o != 0 ? __vector_len(o) : 0; } }
  /// <summary>
  /// Offset 18 is slot 7. An absent field reads as 0, and so does a written 0, since the builder
  /// omits a value equal to its default.
  /// </summary>
  public short CouponErrorMax { get { int o = __offset(18); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }

  public static Offset<PromosConfig> CreatePromosConfig(FlatBufferBuilder builder,
      VectorOffset TimedPromotionsOffset = default(VectorOffset),
      VectorOffset BottomBannersOffset = default(VectorOffset),
      VectorOffset EventBlockersOffset = default(VectorOffset),
      VectorOffset CrossPromosOffset = default(VectorOffset),
      VectorOffset LowFundsBundlesOffset = default(VectorOffset),
      VectorOffset LocalNotificationsOffset = default(VectorOffset),
      VectorOffset RatingIntervalsOffset = default(VectorOffset),
      short CouponErrorMax = 0) {
    // StartObject(8) must match the eight slots. The vector offsets passed in must already be
    // finished, because the builder forbids nesting. Adding the 4-byte offsets before the 2-byte
    // short only affects the layout; readers find every field by its slot.
    builder.StartObject(8);
    PromosConfig.AddRatingIntervals(builder, RatingIntervalsOffset);
    PromosConfig.AddLocalNotifications(builder, LocalNotificationsOffset);
    PromosConfig.AddLowFundsBundles(builder, LowFundsBundlesOffset);
    PromosConfig.AddCrossPromos(builder, CrossPromosOffset);
    PromosConfig.AddEventBlockers(builder, EventBlockersOffset);
    PromosConfig.AddBottomBanners(builder, BottomBannersOffset);
    PromosConfig.AddTimedPromotions(builder, TimedPromotionsOffset);
    PromosConfig.AddCouponErrorMax(builder, CouponErrorMax);
    return PromosConfig.EndPromosConfig(builder);
  }

  public static void StartPromosConfig(FlatBufferBuilder builder) { builder.StartObject(8); }
  /// <summary>
  /// A default VectorOffset has Value 0, which equals the default passed here. The field is then
  /// left out and reads back as an absent vector.
  /// </summary>
  public static void AddTimedPromotions(FlatBufferBuilder builder, VectorOffset TimedPromotionsOffset) { builder.AddOffset(0, TimedPromotionsOffset.Value, 0); }
  /// <summary>
  /// The builder grows from the end of its buffer, so elements are added last to first to leave
  /// data[0] first in the vector. Each child offset must come from a table already ended in this
  /// same builder.
  /// </summary>
  public static VectorOffset CreateTimedPromotionsVector(FlatBufferBuilder builder, Offset<TimedPromotion>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// After this call, the caller adds numElems offsets in reverse order with builder.AddOffset and
  /// closes the vector with builder.EndVector. All of this must happen before the enclosing table
  /// is started.
  /// </summary>
  public static void StartTimedPromotionsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddBottomBanners(FlatBufferBuilder builder, VectorOffset BottomBannersOffset) { builder.AddOffset(1, BottomBannersOffset.Value, 0); }
  public static VectorOffset CreateBottomBannersVector(FlatBufferBuilder builder, Offset<BottomBanner>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartBottomBannersVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddEventBlockers(FlatBufferBuilder builder, VectorOffset EventBlockersOffset) { builder.AddOffset(2, EventBlockersOffset.Value, 0); }
  public static VectorOffset CreateEventBlockersVector(FlatBufferBuilder builder, Offset<EventBlocker>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartEventBlockersVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddCrossPromos(FlatBufferBuilder builder, VectorOffset CrossPromosOffset) { builder.AddOffset(3, CrossPromosOffset.Value, 0); }
  public static VectorOffset CreateCrossPromosVector(FlatBufferBuilder builder, Offset<CrossPromoDialog>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartCrossPromosVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddLowFundsBundles(FlatBufferBuilder builder, VectorOffset LowFundsBundlesOffset) { builder.AddOffset(4, LowFundsBundlesOffset.Value, 0); }
  public static VectorOffset CreateLowFundsBundlesVector(FlatBufferBuilder builder, Offset<LowFundsBundle>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartLowFundsBundlesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddLocalNotifications(FlatBufferBuilder builder, VectorOffset LocalNotificationsOffset) { builder.AddOffset(5, LocalNotificationsOffset.Value, 0); }
  public static VectorOffset CreateLocalNotificationsVector(FlatBufferBuilder builder, Offset<LocalNotification>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartLocalNotificationsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddRatingIntervals(FlatBufferBuilder builder, VectorOffset RatingIntervalsOffset) { builder.AddOffset(6, RatingIntervalsOffset.Value, 0); }
  public static VectorOffset CreateRatingIntervalsVector(FlatBufferBuilder builder, Offset<RatingInterval>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartRatingIntervalsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddCouponErrorMax(FlatBufferBuilder builder, short CouponErrorMax) { builder.AddShort(7, CouponErrorMax, 0); }
  /// <summary>
  /// Closes the table opened by StartPromosConfig; every Add call for it must come between the two.
  /// </summary>
  public static Offset<PromosConfig> EndPromosConfig(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<PromosConfig>(o);
  }
};


}
