/*
 * Shared equality comparers for string, float, int, byte and bool, plus a factory that builds a
 * comparer from delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class Comparers
{
	public static readonly StringComparer String = new StringComparer();
	public static readonly FloatComparer Float = new FloatComparer();
	public static readonly IntComparer Int = new IntComparer();
	public static readonly ByteComparer Byte = new ByteComparer();
	public static readonly BoolComparer Bool = new BoolComparer();

	/// <summary>
	/// When hash is omitted every value hashes to 1, so hash-based collections put all items in one
	/// bucket and compare each one with equals; this is correct but slow for large sets.
	/// </summary>
	public static IEqualityComparer<T> Create<T>(Func<T, T, bool> equals, Func<T, int> hash = null)
	{
		return new FuncEqualityComparer<T>(equals, hash ?? (t => 1));
	}

	[Serializable]
	public class StringComparer : IEqualityComparer<string>
	{
		bool IEqualityComparer<string>.Equals(string x, string y)
		{
			return x == y;
		}

		int IEqualityComparer<string>.GetHashCode(string obj)
		{
			// A null string reaches obj.GetHashCode() here and throws NullReferenceException.
			return obj.GetHashCode();
		}
	}

	[Serializable]
	public class FloatComparer : IEqualityComparer<float>
	{
		bool IEqualityComparer<float>.Equals(float x, float y)
		{
			// Uses ==, so NaN never equals NaN and 0f equals -0f.
			return x == y;
		}

		int IEqualityComparer<float>.GetHashCode(float obj)
		{
			return obj.GetHashCode();
		}
	}

	[Serializable]
	public class IntComparer : IEqualityComparer<int>
	{
		bool IEqualityComparer<int>.Equals(int x, int y)
		{
			return x == y;
		}

		int IEqualityComparer<int>.GetHashCode(int obj)
		{
			// The value itself serves as its hash.
			return obj;
		}
	}

	[Serializable]
	public class ByteComparer : IEqualityComparer<byte>
	{
		bool IEqualityComparer<byte>.Equals(byte x, byte y)
		{
			return x == y;
		}

		int IEqualityComparer<byte>.GetHashCode(byte obj)
		{
			return obj.GetHashCode();
		}
	}

	[Serializable]
	public class BoolComparer : IEqualityComparer<bool>
	{
		bool IEqualityComparer<bool>.Equals(bool x, bool y)
		{
			return x == y;
		}

		int IEqualityComparer<bool>.GetHashCode(bool obj)
		{
			return obj.GetHashCode();
		}
	}

	[Serializable]
	private class FuncEqualityComparer<T> : EqualityComparer<T>
	{
		private readonly Func<T, T, bool> equals;
		private readonly Func<T, int> hash;

		public FuncEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash)
		{
			this.equals = equals;
			this.hash = hash;
		}

		public override bool Equals(T a, T b)
		{
			// With no equals delegate, the comparer falls back to T's own Equals.
			return this.equals == null ? a.Equals(b) : equals(a, b);
		}

		public override int GetHashCode(T obj)
		{
			return this.hash == null ? obj.GetHashCode() : hash(obj);
		}
	}
}
