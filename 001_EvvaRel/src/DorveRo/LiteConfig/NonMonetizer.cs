/*
 * Reads and builds a FlatBuffers table of two fields: a short in slot 0 and a vector of shorts in
 * slot 1. Each field is found through the table's vtable, so an unwritten field reads as 0 or as
 * an empty vector. Build the short vector first with CreateFakeOffersVector and only then open the
 * table, because the builder allows no vector to be started inside an open table.
 */
namespace DorveRo.LiteConfig {

using System;
using FlatBuffers;

/// <summary>
/// Reveal-your-deal offer for a player who never bought: the bundle price to show and the fake prices around it.
/// </summary>
public sealed class NonMonetizer : Table {
  public static NonMonetizer GetRootAsNonMonetizer(ByteBuffer _bb) { return GetRootAsNonMonetizer(_bb, new NonMonetizer()); }
  public static NonMonetizer GetRootAsNonMonetizer(ByteBuffer _bb, NonMonetizer obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public NonMonetizer __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }
  public short NewPurchasePrice { get { int o = __offset(4); return o != 0 ? bb.GetShort(o + bb_pos) : (short)0; } }
  /// <summary>
  /// Vtable offset 6 is slot 1. Elements are 2 bytes each, so j = 3 reads 6 bytes past the vector's
  /// start; j must stay below FakeOffersLength.
  /// </summary>
  public short GetFakeOffers(int j) { int o = __offset(6); return o != 0 ? bb.GetShort(__vector(o) + j * 2) : (short)0; }
  public int FakeOffersLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetFakeOffersBytes() { return __vector_as_arraysegment(6); }

  public static Offset<NonMonetizer> CreateNonMonetizer(FlatBufferBuilder builder,
      short NewPurchasePrice = 0,
      VectorOffset FakeOffersOffset = default(VectorOffset)) {
    builder.StartObject(2);
    NonMonetizer.AddFakeOffers(builder, FakeOffersOffset);
    NonMonetizer.AddNewPurchasePrice(builder, NewPurchasePrice);
    return NonMonetizer.EndNonMonetizer(builder);
  }

  public static void StartNonMonetizer(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddNewPurchasePrice(FlatBufferBuilder builder, short NewPurchasePrice) { builder.AddShort(0, NewPurchasePrice, 0); }
  public static void AddFakeOffers(FlatBufferBuilder builder, VectorOffset FakeOffersOffset) { builder.AddOffset(1, FakeOffersOffset.Value, 0); }
  /// <summary>
  /// Elements go in from last to first because the builder prepends, which leaves data[0] as
  /// element 0. Each element is 2 bytes wide and 2-aligned.
  /// </summary>
  public static VectorOffset CreateFakeOffersVector(FlatBufferBuilder builder, short[] data) { builder.StartVector(2, data.Length, 2); for (int i = data.Length - 1; i >= 0; i--) builder.AddShort(data[i]); return builder.EndVector(); }
  public static void StartFakeOffersVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(2, numElems, 2); }
  public static Offset<NonMonetizer> EndNonMonetizer(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NonMonetizer>(o);
  }
};


}
