/*
 * Reads and writes a FlatBuffers binary layout for the slots configuration, where each sealed
 * class wraps a position inside a shared ByteBuffer and decodes fields on demand. Reading starts
 * from GetRootAsSlotsDataModel, and every nested table, vector element or string is reached
 * through offsets relative to that position. Writing goes the other way through a
 * FlatBufferBuilder: child strings, tables and vectors are created first, and their offsets are
 * passed to a Create or Start/Add/End sequence for the parent. FinishSlotsDataModelBuffer then
 * stamps the root with the "SLOT" identifier that readers check. Field defaults appear in both the
 * readers and the writers and must stay equal.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
  /// <summary>
  /// Root slots data model
  /// </summary>
  public sealed class SlotsDataModel : Table {
    public static SlotsDataModel GetRootAsSlotsDataModel(ByteBuffer _bb) { return GetRootAsSlotsDataModel(_bb, new SlotsDataModel()); }
    /// <summary>
    /// The four bytes at the buffer's Position hold the root table's offset relative to that
    /// position, so a buffer positioned at 8 whose first int is 24 puts the table at 32. Passing an
    /// existing obj reuses it instead of allocating a new wrapper.
    /// </summary>
    public static SlotsDataModel GetRootAsSlotsDataModel(ByteBuffer _bb, SlotsDataModel obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    /// <summary>
    /// Checks for the same identifier that FinishSlotsDataModelBuffer writes.
    /// </summary>
    public static bool SlotsDataModelBufferHasIdentifier(ByteBuffer _bb) { return Table.__has_identifier(_bb, "SLOT"); }
    /// <summary>
    /// Rebinds this wrapper to a new table position; every accessor reads relative to bb_pos, so
    /// one instance can be pointed at many tables in turn.
    /// </summary>
    public SlotsDataModel __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    /// <summary>
    /// Version
    /// </summary>
    public short Version { get { int o = __offset(4); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }
    public VideoAdConfig AndroidAdConfig { get { return GetAndroidAdConfig(new VideoAdConfig()); } }
    /// <summary>
    /// Vtable slots are 4 + 2 × field id, so field 1 is slot 6. __offset returns 0 when the field
    /// was not written, which gives null here, and __indirect follows the stored relative offset to
    /// the child table.
    /// </summary>
    public VideoAdConfig GetAndroidAdConfig(VideoAdConfig obj) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
    public VideoAdConfig IOSAdConfig { get { return GetIOSAdConfig(new VideoAdConfig()); } }
    public VideoAdConfig GetIOSAdConfig(VideoAdConfig obj) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
    public GameCardConfig GetGameCards(int j) { return GetGameCards(new GameCardConfig(), j); }
    /// <summary>
    /// Elements are 4-byte relative offsets, so element j sits at the vector start plus j × 4. j is
    /// not checked against GameCardsLength, so callers must keep it below that count.
    /// </summary>
    public GameCardConfig GetGameCards(GameCardConfig obj, int j) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    /// <summary>
    /// An absent vector reports length 0, so a loop over it runs zero times instead of failing.
    /// </summary>
    public int GameCardsLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }
    public JourneyCardConfig GetJourneyCards(int j) { return GetJourneyCards(new JourneyCardConfig(), j); }
    public JourneyCardConfig GetJourneyCards(JourneyCardConfig obj, int j) { int o = __offset(12); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int JourneyCardsLength { get { int o = __offset(12); return o != 0 ? __vector_len(o) : 0; } }
    public string IOSMinVersion { get { int o = __offset(14); return o != 0 ? __string(o + bb_pos) : null; } }
    /// <summary>
    /// Returns the raw UTF-8 bytes as a segment rather than a decoded string, and null when the
    /// field is absent.
    /// </summary>
    public ArraySegment<byte>? GetIOSMinVersionBytes() { return __vector_as_arraysegment(14); }
    public string AndroidMinVersion { get { int o = __offset(16); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetAndroidMinVersionBytes() { return __vector_as_arraysegment(16); }
    public PromosConfig PromosConfig { get { return GetPromosConfig(new PromosConfig()); } }
    public PromosConfig GetPromosConfig(PromosConfig obj) { int o = __offset(18); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }
    public BonusWheel GetBonusWheel(int j) { return GetBonusWheel(new BonusWheel(), j); }
    public BonusWheel GetBonusWheel(BonusWheel obj, int j) { int o = __offset(20); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int BonusWheelLength { get { int o = __offset(20); return o != 0 ? __vector_len(o) : 0; } }
    public KeyValuePair GetKeyValues(int j) { return GetKeyValues(new KeyValuePair(), j); }
    public KeyValuePair GetKeyValues(KeyValuePair obj, int j) { int o = __offset(22); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int KeyValuesLength { get { int o = __offset(22); return o != 0 ? __vector_len(o) : 0; } }
    public RevealPurchaseBundle GetRevealPurchaseBundleMap(int j) { return GetRevealPurchaseBundleMap(new RevealPurchaseBundle(), j); }
    public RevealPurchaseBundle GetRevealPurchaseBundleMap(RevealPurchaseBundle obj, int j) { int o = __offset(24); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int RevealPurchaseBundleMapLength { get { int o = __offset(24); return o != 0 ? __vector_len(o) : 0; } }

    /// <summary>
    /// Builds the whole root table in one call. Every offset argument must already exist in the
    /// builder, because FlatBuffers does not allow starting a string, vector or table while this
    /// object is open. Offsets left at their default leave their fields absent.
    /// </summary>
    public static Offset<SlotsDataModel> CreateSlotsDataModel(FlatBufferBuilder builder,
        short Version = 0,
        Offset<VideoAdConfig> AndroidAdConfigOffset = default(Offset<VideoAdConfig>),
        Offset<VideoAdConfig> iOSAdConfigOffset = default(Offset<VideoAdConfig>),
        VectorOffset GameCardsOffset = default(VectorOffset),
        VectorOffset JourneyCardsOffset = default(VectorOffset),
        StringOffset iOSMinVersionOffset = default(StringOffset),
        StringOffset AndroidMinVersionOffset = default(StringOffset),
        Offset<PromosConfig> PromosConfigOffset = default(Offset<PromosConfig>),
        VectorOffset BonusWheelOffset = default(VectorOffset),
        VectorOffset KeyValuesOffset = default(VectorOffset),
        VectorOffset RevealPurchaseBundleMapOffset = default(VectorOffset)) {
      // The count passed to StartObject must cover the highest field id used, here ids 0 through
      // 10.
      builder.StartObject(11);
      // Fields are added highest id first; the order only affects layout, since each value is
      // written against its own id.
      SlotsDataModel.AddRevealPurchaseBundleMap(builder, RevealPurchaseBundleMapOffset);
      SlotsDataModel.AddKeyValues(builder, KeyValuesOffset);
      SlotsDataModel.AddBonusWheel(builder, BonusWheelOffset);
      SlotsDataModel.AddPromosConfig(builder, PromosConfigOffset);
      SlotsDataModel.AddAndroidMinVersion(builder, AndroidMinVersionOffset);
      SlotsDataModel.AddIOSMinVersion(builder, iOSMinVersionOffset);
      SlotsDataModel.AddJourneyCards(builder, JourneyCardsOffset);
      SlotsDataModel.AddGameCards(builder, GameCardsOffset);
      SlotsDataModel.AddIOSAdConfig(builder, iOSAdConfigOffset);
      SlotsDataModel.AddAndroidAdConfig(builder, AndroidAdConfigOffset);
      SlotsDataModel.AddVersion(builder, Version);
      return SlotsDataModel.EndSlotsDataModel(builder);
    }

    public static void StartSlotsDataModel(FlatBufferBuilder builder) { builder.StartObject(11); }
    /// <summary>
    /// The builder skips a value equal to the given default, so a Version of 0 is not stored and
    /// reads back as 0 through the accessor's fallback.
    /// </summary>
    public static void AddVersion(FlatBufferBuilder builder, short Version) { builder.AddShort(0, Version, 0); }
    public static void AddAndroidAdConfig(FlatBufferBuilder builder, Offset<VideoAdConfig> AndroidAdConfigOffset) { builder.AddOffset(1, AndroidAdConfigOffset.Value, 0); }
    public static void AddIOSAdConfig(FlatBufferBuilder builder, Offset<VideoAdConfig> iOSAdConfigOffset) { builder.AddOffset(2, iOSAdConfigOffset.Value, 0); }
    public static void AddGameCards(FlatBufferBuilder builder, VectorOffset GameCardsOffset) { builder.AddOffset(3, GameCardsOffset.Value, 0); }
    /// <summary>
    /// The builder writes back to front, so elements are added from last to first to leave data[0]
    /// at index 0. StartVector takes the element size 4, the count and 4-byte alignment.
    /// </summary>
    public static VectorOffset CreateGameCardsVector(FlatBufferBuilder builder, Offset<GameCardConfig>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    /// <summary>
    /// On this manual path, the caller adds numElems offsets in reverse order itself and then calls
    /// EndVector on the builder.
    /// </summary>
    public static void StartGameCardsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static void AddJourneyCards(FlatBufferBuilder builder, VectorOffset JourneyCardsOffset) { builder.AddOffset(4, JourneyCardsOffset.Value, 0); }
    public static VectorOffset CreateJourneyCardsVector(FlatBufferBuilder builder, Offset<JourneyCardConfig>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartJourneyCardsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static void AddIOSMinVersion(FlatBufferBuilder builder, StringOffset iOSMinVersionOffset) { builder.AddOffset(5, iOSMinVersionOffset.Value, 0); }
    public static void AddAndroidMinVersion(FlatBufferBuilder builder, StringOffset AndroidMinVersionOffset) { builder.AddOffset(6, AndroidMinVersionOffset.Value, 0); }
    public static void AddPromosConfig(FlatBufferBuilder builder, Offset<PromosConfig> PromosConfigOffset) { builder.AddOffset(7, PromosConfigOffset.Value, 0); }
    public static void AddBonusWheel(FlatBufferBuilder builder, VectorOffset BonusWheelOffset) { builder.AddOffset(8, BonusWheelOffset.Value, 0); }
    public static VectorOffset CreateBonusWheelVector(FlatBufferBuilder builder, Offset<BonusWheel>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartBonusWheelVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static void AddKeyValues(FlatBufferBuilder builder, VectorOffset KeyValuesOffset) { builder.AddOffset(9, KeyValuesOffset.Value, 0); }
    public static VectorOffset CreateKeyValuesVector(FlatBufferBuilder builder, Offset<KeyValuePair>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartKeyValuesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static void AddRevealPurchaseBundleMap(FlatBufferBuilder builder, VectorOffset RevealPurchaseBundleMapOffset) { builder.AddOffset(10, RevealPurchaseBundleMapOffset.Value, 0); }
    public static VectorOffset CreateRevealPurchaseBundleMapVector(FlatBufferBuilder builder, Offset<RevealPurchaseBundle>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartRevealPurchaseBundleMapVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    /// <summary>
    /// Closes the table opened by StartSlotsDataModel; the returned offset is what
    /// FinishSlotsDataModelBuffer expects.
    /// </summary>
    public static Offset<SlotsDataModel> EndSlotsDataModel(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<SlotsDataModel>(o);
    }
    /// <summary>
    /// Writes the root offset together with the "SLOT" identifier, so a buffer finished any other
    /// way fails SlotsDataModelBufferHasIdentifier.
    /// </summary>
    public static void FinishSlotsDataModelBuffer(FlatBufferBuilder builder, Offset<SlotsDataModel> offset) { builder.Finish(offset.Value, "SLOT"); }
  };


  /// <summary>
  /// Holds a promotion id and a vector of PromotionGroup tables, as field ids 0 and 1 at vtable
  /// slots 4 and 6. Unlike SlotsDataModel, it has no identifier check or Finish helper of its own.
  /// </summary>
  public sealed class TimedPromotion : Table {
    public static TimedPromotion GetRootAsTimedPromotion(ByteBuffer _bb) { return GetRootAsTimedPromotion(_bb, new TimedPromotion()); }
    public static TimedPromotion GetRootAsTimedPromotion(ByteBuffer _bb, TimedPromotion obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public TimedPromotion __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
    public string PromoId { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetPromoIdBytes() { return __vector_as_arraysegment(4); }
    public PromotionGroup GetGroups(int j) { return GetGroups(new PromotionGroup(), j); }
    public PromotionGroup GetGroups(PromotionGroup obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int GroupsLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

    public static Offset<TimedPromotion> CreateTimedPromotion(FlatBufferBuilder builder,
        StringOffset PromoIdOffset = default(StringOffset),
        VectorOffset GroupsOffset = default(VectorOffset)) {
      // Both child offsets must be created before this call, because the object stays open until
      // EndTimedPromotion.
      builder.StartObject(2);
      TimedPromotion.AddGroups(builder, GroupsOffset);
      TimedPromotion.AddPromoId(builder, PromoIdOffset);
      return TimedPromotion.EndTimedPromotion(builder);
    }

    public static void StartTimedPromotion(FlatBufferBuilder builder) { builder.StartObject(2); }
    public static void AddPromoId(FlatBufferBuilder builder, StringOffset PromoIdOffset) { builder.AddOffset(0, PromoIdOffset.Value, 0); }
    public static void AddGroups(FlatBufferBuilder builder, VectorOffset GroupsOffset) { builder.AddOffset(1, GroupsOffset.Value, 0); }
    public static VectorOffset CreateGroupsVector(FlatBufferBuilder builder, Offset<PromotionGroup>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartGroupsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static Offset<TimedPromotion> EndTimedPromotion(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<TimedPromotion>(o);
    }
  };


  /// <summary>
  /// Holds per-platform video ad settings that SlotsDataModel reaches through its AndroidAdConfig
  /// and IOSAdConfig fields: a daily cap, a grace wait in seconds and a vector of vendors.
  /// </summary>
  public sealed class VideoAdConfig : Table {
    public static VideoAdConfig GetRootAsVideoAdConfig(ByteBuffer _bb) { return GetRootAsVideoAdConfig(_bb, new VideoAdConfig()); }
    public static VideoAdConfig GetRootAsVideoAdConfig(ByteBuffer _bb, VideoAdConfig obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public VideoAdConfig __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
    /// <summary>
    /// A missing field reads as 1, matching the writer's default. If the two ever differ, a value
    /// equal to the writer's default is omitted and then read back as the reader's one.
    /// </summary>
    public byte TotalDailyCap { get { int o = __offset(4); return o != 0 ? bb.Get(o + bb_pos) : (byte)1; } }
    /// <summary>
    /// The value is a 16-bit short, so it can reach at most 32767 seconds; an absent field reads as
    /// 600.
    /// </summary>
    public short GraceWaitSecs { get { int o = __offset(6); return o != 0 ? bb.GetShort(o + bb_pos) : (short)600; } }
    public VideoAdVendor GetVendors(int j) { return GetVendors(new VideoAdVendor(), j); }
    public VideoAdVendor GetVendors(VideoAdVendor obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    public int VendorsLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }

    /// <summary>
    /// The defaults mirror the accessors, so a config built with all defaults stores none of its
    /// scalar fields.
    /// </summary>
    public static Offset<VideoAdConfig> CreateVideoAdConfig(FlatBufferBuilder builder,
        byte TotalDailyCap = 1,
        short GraceWaitSecs = 600,
        VectorOffset VendorsOffset = default(VectorOffset)) {
      builder.StartObject(3);
      VideoAdConfig.AddVendors(builder, VendorsOffset);
      VideoAdConfig.AddGraceWaitSecs(builder, GraceWaitSecs);
      VideoAdConfig.AddTotalDailyCap(builder, TotalDailyCap);
      return VideoAdConfig.EndVideoAdConfig(builder);
    }

    public static void StartVideoAdConfig(FlatBufferBuilder builder) { builder.StartObject(3); }
    public static void AddTotalDailyCap(FlatBufferBuilder builder, byte TotalDailyCap) { builder.AddByte(0, TotalDailyCap, (byte)1); }
    public static void AddGraceWaitSecs(FlatBufferBuilder builder, short GraceWaitSecs) { builder.AddShort(1, GraceWaitSecs, 600); }
    public static void AddVendors(FlatBufferBuilder builder, VectorOffset VendorsOffset) { builder.AddOffset(2, VendorsOffset.Value, 0); }
    public static VectorOffset CreateVendorsVector(FlatBufferBuilder builder, Offset<VideoAdVendor>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    public static void StartVendorsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static Offset<VideoAdConfig> EndVideoAdConfig(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<VideoAdConfig>(o);
    }
  };


  /// <summary>
  /// Describes one ad vendor: a name plus byte-sized priority, weight and cap, which read back as
  /// 1, 1 and 5 when absent.
  /// </summary>
  public sealed class VideoAdVendor : Table {
    public static VideoAdVendor GetRootAsVideoAdVendor(ByteBuffer _bb) { return GetRootAsVideoAdVendor(_bb, new VideoAdVendor()); }
    public static VideoAdVendor GetRootAsVideoAdVendor(ByteBuffer _bb, VideoAdVendor obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public VideoAdVendor __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
    public string Name { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetNameBytes() { return __vector_as_arraysegment(4); }
    public byte Priority { get { int o = __offset(6); return o != 0 ? bb.Get(o + bb_pos) : (byte)1; } }
    public byte Weight { get { int o = __offset(8); return o != 0 ? bb.Get(o + bb_pos) : (byte)1; } }
    public byte Cap { get { int o = __offset(10); return o != 0 ? bb.Get(o + bb_pos) : (byte)5; } }

    public static Offset<VideoAdVendor> CreateVideoAdVendor(FlatBufferBuilder builder,
        StringOffset NameOffset = default(StringOffset),
        byte Priority = 1,
        byte Weight = 1,
        byte Cap = 5) {
      builder.StartObject(4);
      VideoAdVendor.AddName(builder, NameOffset);
      VideoAdVendor.AddCap(builder, Cap);
      VideoAdVendor.AddWeight(builder, Weight);
      VideoAdVendor.AddPriority(builder, Priority);
      return VideoAdVendor.EndVideoAdVendor(builder);
    }

    public static void StartVideoAdVendor(FlatBufferBuilder builder) { builder.StartObject(4); }
    /// <summary>
    /// Name is field 0, stored as an offset to a string that must be created in the builder before
    /// StartVideoAdVendor.
    /// </summary>
    public static void AddName(FlatBufferBuilder builder, StringOffset NameOffset) { builder.AddOffset(0, NameOffset.Value, 0); }
    public static void AddPriority(FlatBufferBuilder builder, byte Priority) { builder.AddByte(1, Priority, (byte)1); }
    public static void AddWeight(FlatBufferBuilder builder, byte Weight) { builder.AddByte(2, Weight, (byte)1); }
    public static void AddCap(FlatBufferBuilder builder, byte Cap) { builder.AddByte(3, Cap, (byte)5); }
    public static Offset<VideoAdVendor> EndVideoAdVendor(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<VideoAdVendor>(o);
    }
  };
}
