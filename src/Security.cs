/*
 * Keeps numbers in memory only in masked form. Each type XORs its stored value with its own static
 * key. Security.Initialize gives each of the three types a random key between 1000 and 99999.
 * Values stored before a key changes decode to different numbers afterwards, so the keys need to
 * be set before any value is created.
 */
using System;
using UnityEngine;


public struct SecFloat
{	
	private static int _key;

	public SecFloat(float v)
	{
		// The float's bit pattern is read as an int before the XOR, so the masked value keeps the
		// exact bits.
		_num = f2i(v) ^ _key;
		_set = true;
	}

	public static void Initialize()
	{
		_key = UnityEngine.Random.Range(1000, 100000);
	}

	private float num
	{
		// A default struct has `_set` false and reads as 0 rather than decoding its zeroed field.
		get { return _set ? i2f(_num ^ _key) : 0f; }
		set { _num = f2i(value) ^ _key; _set = true; }
	}

	private static int f2i(float var)
	{
		byte[] floatVals = BitConverter.GetBytes(var);
		return BitConverter.ToInt32(floatVals, 0);
	}

	private static float i2f(int var)
	{
		byte[] intBytes = BitConverter.GetBytes(var);
		return BitConverter.ToSingle(intBytes, 0);
	}

	private int _num;
	private bool _set;

	public static int CompareTo(float a, float b)
	{
		return a.CompareTo(b);
	}

	public override string ToString()
	{ return num.ToString(); }

	/// <summary>
	/// The cast truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2.
	/// </summary>
	public static explicit operator int(SecFloat sf)
	{ return (int)sf.num; }

	public static implicit operator float(SecFloat sf)
	{ return sf.num; }

	public static implicit operator SecFloat(float f)
	{ return new SecFloat(f); }
}

public class SecInt
{
	private static int _key;

	public SecInt(int v)
	{
		_num = v ^ _key;
	}

	public static void Initialize()
	{
		_key = UnityEngine.Random.Range(1000, 100000);
	}
	
	public static int CompareTo(int a, int b)
	{
		return a.CompareTo(b);
	}

	int _num;

	private int num
	{
		get { return _num ^ _key; }
		set { _num = value ^ _key; }
	}

	/// <summary>
	/// The "#,0" format groups thousands, for example 1234567 → "1,234,567", using the current
	/// culture's separator.
	/// </summary>
	public override string ToString()
	{ return num.ToString("#,0"); }
	
	/// <summary>
	/// SecInt is a class, so converting a null reference throws NullReferenceException.
	/// </summary>
	public static implicit operator int(SecInt si)
	{ return si.num; }
	
	public static explicit operator float(SecInt si)
	{ return si.num; }
	
	public static implicit operator SecInt(int i)
	{ return new SecInt(i); }
}

public struct SecLong
{
	private static int _key;

	public SecLong(long v)
	{
		// The int key is widened to long before the XOR. Because the key is positive, the upper 32
		// bits stay unmasked.
		_num = v ^ _key;
		_set = true;
	}

	public static void Initialize()
	{
		_key = UnityEngine.Random.Range(1000, 100000);
	}

	public static int CompareTo(long a, long b)
	{
		return a.CompareTo(b);
	}

	private long _num;
	private bool _set;

	private long num
	{
		get { return _set ? _num ^ _key : 0L; }
		set { _num = value ^ _key; _set = true; }
	}

	public override string ToString()
	{ return num.ToString(); }

	public static implicit operator long(SecLong sl)
	{ return sl.num; }

	public static implicit operator SecLong(long l)
	{ return new SecLong(l); }
}

/// <summary>
/// Sets new keys for all three masked types in one call.
/// </summary>
public static class Security{
	public static void Initialize(){
		SecInt.Initialize ();
		SecFloat.Initialize ();
		SecLong.Initialize ();
	}
}
