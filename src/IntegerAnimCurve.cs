/*
 * Provides a step curve over integer times and values that Unity can serialize and that converts
 * to and from AnimationCurve. Keys sit in one list sorted by time. AddKey inserts at the
 * binary-search position or replaces the key with an equal time, so each time appears at most
 * once. Evaluate and RemoveKeyAtTime depend on that order. Evaluate returns the value of the last
 * key at or before the given time, with no interpolation. IntegerAnimCurveAttribute is a
 * PropertyAttribute holding a curve colour and a time/value rectangle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class IntegerKeyframe
{
	public int time;
	public int value;

	public
		IntegerKeyframe ()
	{
	}

	public
		IntegerKeyframe (int time, int value)
	{
		this.time = time;
		this.value = value;
	}
}

[Serializable]
public class IntegerAnimCurve : IComparer<IntegerKeyframe>
{
	/// <summary>
	/// Must stay sorted by ascending time for the binary searches below to find keys. SortKeys
	/// restores that order using Compare.
	/// </summary>
	[SerializeField]
	private
		List<IntegerKeyframe> keys;

	public
		WrapMode postWrapMode;

	public
		WrapMode preWrapMode;

	public
		IntegerAnimCurve (params IntegerKeyframe[] keysIn)
	{
		keys = new List<IntegerKeyframe> ();
		for (int i = 0; i < keysIn.Length; i++) {
			AddKey (keysIn [i].time, keysIn [i].value);
		}
	}

	public
		IntegerAnimCurve (AnimationCurve floatCurve)
	{
		keys = new List<IntegerKeyframe> ();
		FromAnimationCurve (floatCurve);
	}

	public
		IntegerAnimCurve ()
	{
		keys = new List<IntegerKeyframe> ();
	}

	public int
		Compare (IntegerKeyframe x, IntegerKeyframe y)
	{
		// Orders keys by time only and ignores value, which is why searches can use a probe key
		// whose value is 0.
		if (x.time < y.time) {
			return -1;
		} else if (x.time == y.time) {
			return 0;
		} else {
			return 1;
		}
	}

	public void
		SortKeys ()
	{
		keys.Sort (this);
	}

	public int
		AddKey (int time, int value)
	{
		return AddKey (new IntegerKeyframe () { time = time, value = value });
	}

	public void
		RemoveKeyAtTime (int time)
	{
		int keyIndex = keys.BinarySearch (new IntegerKeyframe () { time = time, value = 0 }, this);
		if (keyIndex < 0) {
			return;
		}
		keys.RemoveAt (keyIndex);
	}

	public int
		Evaluate (int time)
	{
		if (keys.Count == 0) {
			return 0;
		}
		int keyIndex = keys.BinarySearch (new IntegerKeyframe () { time = time, value = 0 }, this);
		if (keyIndex >= 0) {
			return keys [keyIndex].value;
		}
		// ~keyIndex is the first key later than time. For example, with keys at 0 and 10 and time
		// 5, the search gives ~1, so keyIndex becomes 1, then 0 after the decrement, and key 0's
		// value is returned.
		keyIndex = ~keyIndex;
		if (keyIndex < keys.Count) {
			keyIndex--;
			// Time lies before the first key. The listed pre-wrap modes hold the first value; any
			// other mode logs an error and returns 0.
			if (keyIndex < 0) {
				switch (preWrapMode) {
				case WrapMode.ClampForever:
				case WrapMode.Default:
				case WrapMode.Once:
					return keys [0].value;
				default:
					Debug.LogError ("Unsupported preWrapMode: " + preWrapMode);
					return 0;
				}
			}
			return keys [keyIndex].value;
		}
		// Reached only when time is past the last key.
		switch (postWrapMode) {
		case WrapMode.ClampForever:
		case WrapMode.Default:
		case WrapMode.Once:
			return keys [keys.Count - 1].value;
		default:
			Debug.LogError ("Unsupported postWrapMode: " + postWrapMode);
			return 0;
		}
	}

	public int
		AddKey (IntegerKeyframe key)
	{
		// A key with an equal time is replaced in place. Otherwise the new key is inserted where
		// it keeps the list sorted. The returned index is where the key now sits.
		int index = keys.BinarySearch (key, this);
		if (index >= 0) {
			keys [index] = key;
		} else {
			index = ~index;
			keys.Insert (index, key);
		}
		return index;
	}

	public void
		ClearKeys ()
	{
		keys.Clear ();
	}

	public int
		keyCount {
		get {
			return keys.Count;
		}
	}

	public int
		GetKeyValue (int i)
	{
		return keys [i].value;
	}

	public int
		GetKeyTime (int i)
	{
		return keys [i].time;
	}

	public AnimationCurve
		ToAnimationCurve (bool isFixedPoint)
	{
		Keyframe[] keyframes = new Keyframe[keys.Count];
		// When isFixedPoint is true, time and value pass through FxMath.ToFloat. Wrap modes are
		// copied across in both cases.
		if (isFixedPoint) {
			for (int i = 0; i < keys.Count; i++) {
				keyframes [i] = new Keyframe (FxMath.ToFloat (keys [i].time), FxMath.ToFloat (keys [i].value), Mathf.Infinity, 0);
			}
		} else {
			for (int i = 0; i < keys.Count; i++) {
				keyframes [i] = new Keyframe (keys [i].time, keys [i].value, Mathf.Infinity, 0);
			}
		}
		return new AnimationCurve (keyframes) {
			preWrapMode = preWrapMode,
			postWrapMode = postWrapMode
		};
	}

	public void
		FromAnimationCurve (AnimationCurve src)
	{
		keys.Clear ();
		for (int i = 0; i < src.keys.Length; i++) {
			// Float times and values are rounded up, so 2.1 becomes 3 and -2.9 becomes -2. Keys
			// that round to the same time merge, and the later one wins through AddKey.
			AddKey (Mathf.CeilToInt (src.keys [i].time), Mathf.CeilToInt (src.keys [i].value));
		}
		preWrapMode = src.preWrapMode;
		postWrapMode = src.postWrapMode;
	}
}

public class IntegerAnimCurveAttribute : PropertyAttribute
{
	public
		Color curveColor;

	public
		Rect ranges;

	public
		IntegerAnimCurveAttribute (float r, float g, float b)
	{
		this.curveColor = new Color (r, g, b);
		// Only the colour is set; the range is an empty rectangle.
		this.ranges = new Rect ();
	}

	public
		IntegerAnimCurveAttribute (float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
	{
		this.curveColor = new Color (0.0f, 1.0f, 0.0f);
		// Rect stores the min corner plus a size. Time 0..10 and value -1..1 give x 0, y -1, width
		// 10 and height 2.
		this.ranges = new Rect (rangeTimeMin, rangeValueMin, rangeTimeMax - rangeTimeMin, rangeValueMax - rangeValueMin);
	}

	public
		IntegerAnimCurveAttribute (float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
	{
		this.curveColor = new Color (r, g, b);
		this.ranges = new Rect (rangeTimeMin, rangeValueMin, rangeTimeMax - rangeTimeMin, rangeValueMax - rangeValueMin);
	}
	
}
