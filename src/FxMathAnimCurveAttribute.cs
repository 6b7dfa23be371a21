/*
 * Property attribute whose three constructors pass their r, g, b and time and value range
 * arguments unchanged to the matching IntegerAnimCurveAttribute constructors. It adds no members
 * of its own.
 */
using UnityEngine;

public class FxMathAnimCurveAttribute : IntegerAnimCurveAttribute
{
	public FxMathAnimCurveAttribute(float r, float g, float b)
		: base(r, g, b)
	{
	}

	public FxMathAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
		: base(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
	{
	}

	public FxMathAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
		: base(r, g, b, rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
	{
	}
}
