/*
 * Reads and writes one wedge of the bonus wheel: an integer Index and the Color and Effect
 * strings. Instances are usually positioned by BonusWheel.GetWedges rather than by
 * GetRootAsBonusWheelWedgeData, and they read from that wheel's buffer. To build one, create the
 * two strings first. Then call CreateBonusWheelWedgeData, or the Start, Add and End methods, and
 * collect the returned offsets for BonusWheel.CreateWedgesVector.
 */
using System;
using FlatBuffers;

namespace DorveRo.LiteConfig
{
    public sealed class BonusWheelWedgeData : Table {
        public static BonusWheelWedgeData GetRootAsBonusWheelWedgeData(ByteBuffer _bb) { return GetRootAsBonusWheelWedgeData(_bb, new BonusWheelWedgeData()); }
        public static BonusWheelWedgeData GetRootAsBonusWheelWedgeData(ByteBuffer _bb, BonusWheelWedgeData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
        public BonusWheelWedgeData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// An absent field reads as 0, and AddIndex passes 0 as its default. An Index of 0 is
        /// therefore not stored and reads back the same as a missing one.
        /// </summary>
        public int Index { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
        public string Color { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        /// <summary>
        /// Returns the raw UTF-8 bytes of Color without building a string, or null when the field
        /// is absent.
        /// </summary>
        public ArraySegment<byte>? GetColorBytes() { return __vector_as_arraysegment(6); }
        public string Effect { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
        public ArraySegment<byte>? GetEffectBytes() { return __vector_as_arraysegment(8); }

        public static Offset<BonusWheelWedgeData> CreateBonusWheelWedgeData(FlatBufferBuilder builder,
            int Index = 0,
            StringOffset ColorOffset = default(StringOffset),
            StringOffset EffectOffset = default(StringOffset)) {
            // Index is added last. All three fields are 4 bytes wide, so this order only mirrors
            // the field list in reverse and adds no padding.
            builder.StartObject(3);
            BonusWheelWedgeData.AddEffect(builder, EffectOffset);
            BonusWheelWedgeData.AddColor(builder, ColorOffset);
            BonusWheelWedgeData.AddIndex(builder, Index);
            return BonusWheelWedgeData.EndBonusWheelWedgeData(builder);
        }

        public static void StartBonusWheelWedgeData(FlatBufferBuilder builder) { builder.StartObject(3); }
        /// <summary>
        /// Field id 0 maps to vtable slot 4, which is the slot the Index getter reads.
        /// </summary>
        public static void AddIndex(FlatBufferBuilder builder, int Index) { builder.AddInt(0, Index, 0); }
        public static void AddColor(FlatBufferBuilder builder, StringOffset ColorOffset) { builder.AddOffset(1, ColorOffset.Value, 0); }
        public static void AddEffect(FlatBufferBuilder builder, StringOffset EffectOffset) { builder.AddOffset(2, EffectOffset.Value, 0); }
        public static Offset<BonusWheelWedgeData> EndBonusWheelWedgeData(FlatBufferBuilder builder) {
            int o = builder.EndObject();
            return new Offset<BonusWheelWedgeData>(o);
        }
    };
}
