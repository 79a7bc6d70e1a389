/*
 * Gives access to a FlatBuffers table holding two vectors of child tables: LapsedMonetizer entries
 * in slot 0 and NonMonetizer entries in slot 1. Each indexed getter follows a 4-byte offset from
 * the vector to the child and points an accessor at that position in the same buffer. To build
 * one, finish every child table, gather their offsets with CreateLapsedMonetizerVector and
 * CreateNonMonetizerVector, and only then call CreateRevealPurchaseBundle or
 * StartRevealPurchaseBundle.
 */
namespace DorveRo.LiteConfig {

using System;
using FlatBuffers;

/// <summary>
/// Reveal-your-deal offers: one list for lapsed buyers, one for players who never bought.
/// </summary>
public sealed class RevealPurchaseBundle : Table {
  public static RevealPurchaseBundle GetRootAsRevealPurchaseBundle(ByteBuffer _bb) { return GetRootAsRevealPurchaseBundle(_bb, new RevealPurchaseBundle()); }
  public static RevealPurchaseBundle GetRootAsRevealPurchaseBundle(ByteBuffer _bb, RevealPurchaseBundle obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RevealPurchaseBundle __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
  public LapsedMonetizer GetLapsedMonetizer(int j) { return GetLapsedMonetizer(new LapsedMonetizer(), j); }
  /// <summary>
  /// Element j is read j * 4 bytes into the vector, so j = 1 gives 4. j must stay below
  /// LapsedMonetizerLength. A null result means slot 0 was never written.
  /// </summary>
  public LapsedMonetizer GetLapsedMonetizer(LapsedMonetizer obj, int j) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int LapsedMonetizerLength { get { int o = __offset(4); return o != 0 ? __vector_len(o) : 0; } }
  public NonMonetizer GetNonMonetizer(int j) { return GetNonMonetizer(new NonMonetizer(), j); }
  public NonMonetizer GetNonMonetizer(NonMonetizer obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  /// <summary>
  /// Zero for an absent vector as well as for an empty one.
  /// </summary>
  public int NonMonetizerLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<RevealPurchaseBundle> CreateRevealPurchaseBundle(FlatBufferBuilder builder,
      VectorOffset LapsedMonetizerOffset = default(VectorOffset),
      VectorOffset NonMonetizerOffset = default(VectorOffset)) {
    // Either vector may be left out. Its default offset of 0 makes the Add call write nothing, and
    // a reader then sees a length of 0.
    builder.StartObject(2);
    RevealPurchaseBundle.AddNonMonetizer(builder, NonMonetizerOffset);
    RevealPurchaseBundle.AddLapsedMonetizer(builder, LapsedMonetizerOffset);
    return RevealPurchaseBundle.EndRevealPurchaseBundle(builder);
  }

  public static void StartRevealPurchaseBundle(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddLapsedMonetizer(FlatBufferBuilder builder, VectorOffset LapsedMonetizerOffset) { builder.AddOffset(0, LapsedMonetizerOffset.Value, 0); }
  public static VectorOffset CreateLapsedMonetizerVector(FlatBufferBuilder builder, Offset<LapsedMonetizer>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartLapsedMonetizerVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddNonMonetizer(FlatBufferBuilder builder, VectorOffset NonMonetizerOffset) { builder.AddOffset(1, NonMonetizerOffset.Value, 0); }
  /// <summary>
  /// Walks data from the end because the builder prepends, so data[0] ends up as element 0.
  /// </summary>
  public static VectorOffset CreateNonMonetizerVector(FlatBufferBuilder builder, Offset<NonMonetizer>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartNonMonetizerVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<RevealPurchaseBundle> EndRevealPurchaseBundle(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RevealPurchaseBundle>(o);
  }
};


}
