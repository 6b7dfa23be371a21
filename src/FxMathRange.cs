using UnityEngine;

/// <summary>
/// used for creating a floating points slider in the inspector
/// </summary>
public class FxMathRange : PropertyAttribute
{
	/// <summary>
	/// Slider limits given as floats for values stored as fixed point.
	/// </summary>
	public float leftValue;
	
	public float rightValue;
	
	public FxMathRange(float min, float max)
	{
		leftValue = min;
		rightValue = max;
	}
}
