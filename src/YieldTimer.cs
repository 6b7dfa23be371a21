/*
 * Measures real time since the last resume so that long-running work can check ShouldYield and
 * pause once maxProcessTime seconds have passed. Calling ResumedFromYield after each pause
 * restarts the clock.
 */
using UnityEngine;


public
class YieldTimer
{
	public		float		maxProcessTime;
	
	/// <summary>
	/// The field initializer starts the clock when the timer is constructed.
	/// </summary>
	private		float		yieldResumedTime = Time.realtimeSinceStartup;
	
	public		YieldTimer	(float pMaxProcessTime)
	{
		maxProcessTime = pMaxProcessTime;
	}
	
	/// <summary>
	/// Use this static to produce a YieldTimer that never asks to yield.
	/// </summary>
	public static YieldTimer	NeverYield
	{
		get {
			return new YieldTimer(float.MaxValue);
		}
	}
	
	public		float		processTime
	{
		get {
			return Time.realtimeSinceStartup - yieldResumedTime;
		}
	}
	
	public	bool		ShouldYield ()
	{
		return processTime >= maxProcessTime;
	}
	
	public void	ResumedFromYield ()
	{
		yieldResumedTime = Time.realtimeSinceStartup;
	}
	
	public		YieldTimer	Copy ()
	{
		// The copy keeps the same start time, so both timers report the same processTime until one
		// of them is resumed.
		return new YieldTimer(maxProcessTime) { yieldResumedTime = this.yieldResumedTime };
	}
}
