using System;
using System.Text;

/// <summary>
/// A set of small indices (reels, symbol positions) kept as bits of an integer of type T: bit i
/// set means index i is in the set.
/// </summary>
public class BitMask<T> where T : struct, IConvertible
{
	private ulong bits;

	public BitMask(T bits)
	{
		this.bits = unchecked((ulong)bits.ToInt64(null)) & Full;
	}

	/// <summary>
	/// One flag per index: a non-zero entry sets its index.
	/// </summary>
	public BitMask(int[] flags)
	{
		if (flags == null)
		{
			return;
		}
		for (int i = 0; i < flags.Length; i++)
		{
			if (flags[i] != 0)
			{
				SetBit(i);
			}
		}
	}

	/// <summary>
	/// One array per index (a reel's symbols): an index whose array has entries is set.
	/// </summary>
	public BitMask(int[][] entriesByIndex)
	{
		if (entriesByIndex == null)
		{
			return;
		}
		for (int i = 0; i < entriesByIndex.Length; i++)
		{
			if (entriesByIndex[i] != null && entriesByIndex[i].Length > 0)
			{
				SetBit(i);
			}
		}
	}

	private static int Width
	{
		get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)) * 8; }
	}

	private static ulong Full
	{
		get { return Width >= 64 ? ulong.MaxValue : (1UL << Width) - 1; }
	}

	public bool IsSet(int index)
	{
		return index >= 0 && index < Width && (bits & (1UL << index)) != 0;
	}

	public void SetBit(int index)
	{
		bits |= 1UL << index;
		bits &= Full;
	}

	public void UnsetBit(int index)
	{
		bits &= ~(1UL << index);
	}

	public bool IsEmpty()
	{
		return bits == 0;
	}

	public T GetBits()
	{
		long value = unchecked((long)bits);
		// The top bit of a narrower type is its sign bit.
		if (Width < 64 && (bits & (1UL << (Width - 1))) != 0)
		{
			value -= 1L << Width;
		}
		return (T)Convert.ChangeType(value, typeof(T));
	}

	/// <summary>
	/// Adds every index set in other.
	/// </summary>
	public BitMask<T> Combine(T other)
	{
		bits = (bits | unchecked((ulong)other.ToInt64(null))) & Full;
		return this;
	}

	/// <summary>
	/// Flips every bit of the mask's width, so the set becomes its complement.
	/// </summary>
	public BitMask<T> Negate()
	{
		bits = ~bits & Full;
		return this;
	}

	/// <summary>
	/// The bits from index 0 up, e.g. "10100" for indices 0 and 2 of a five-wide set.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < Width; i++)
		{
			sb.Append(IsSet(i) ? '1' : '0');
		}
		return sb.ToString();
	}
}
