/*
 * Stores a name and a level number as a FlatBuffers table. Readers see null or 26 for fields that
 * are absent. Writers build the name string first, then call either the create method or the
 * Start, Add, End sequence.
 */
namespace DorveRo.LiteConfig
{
using FlatBuffers;

public sealed class ProgressiveUnlockLevelConfig : Table {
  public static ProgressiveUnlockLevelConfig GetRootAsProgressiveUnlockLevelConfig(ByteBuffer _bb) { return GetRootAsProgressiveUnlockLevelConfig(_bb, new ProgressiveUnlockLevelConfig()); }
  /// <summary>
  /// The table sits at the int stored at the buffer's position plus that position, e.g. position 0
  /// holding 12 gives 12.
  /// </summary>
  public static ProgressiveUnlockLevelConfig GetRootAsProgressiveUnlockLevelConfig(ByteBuffer _bb, ProgressiveUnlockLevelConfig obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public ProgressiveUnlockLevelConfig __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string Name { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public int LevelUnlock { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)26; } }

  public static Offset<ProgressiveUnlockLevelConfig> CreateProgressiveUnlockLevelConfig(FlatBufferBuilder builder,
      StringOffset Name = default(StringOffset),
      int LevelUnlock = 26) {
    builder.StartObject(2);
    ProgressiveUnlockLevelConfig.AddLevelUnlock(builder, LevelUnlock);
    ProgressiveUnlockLevelConfig.AddName(builder, Name);
    return ProgressiveUnlockLevelConfig.EndProgressiveUnlockLevelConfig(builder);
  }

  public static void StartProgressiveUnlockLevelConfig(FlatBufferBuilder builder) { builder.StartObject(2); }
  /// <summary>
  /// A zero offset, as from a default StringOffset, is omitted, so Name reads back as null.
  /// </summary>
  public static void AddName(FlatBufferBuilder builder, StringOffset NameOffset) { builder.AddOffset(0, NameOffset.Value, 0); }
  /// <summary>
  /// The builder omits the field when the value equals 26, and the LevelUnlock getter then returns
  /// 26.
  /// </summary>
  public static void AddLevelUnlock(FlatBufferBuilder builder, int LevelUnlock) { builder.AddInt(1, LevelUnlock, 26); }
  public static Offset<ProgressiveUnlockLevelConfig> EndProgressiveUnlockLevelConfig(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<ProgressiveUnlockLevelConfig>(o);
  }
};

}
