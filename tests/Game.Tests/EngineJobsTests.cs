using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineJobsTests
{
	// FxMathTest runs its whole self-test from one Update and every test passes; Atan2 of a straight down direction
	// (x zero) is -π/2.
	[Fact]
	public void FixedPointSelfTestPassesThroughItsUpdate()
	{
		World.Fresh();
		var output = new StringWriter();
		TextWriter old = System.Console.Out;
		System.Console.SetOut(output);
		try
		{
			FxMathTest test = World.Make<FxMathTest>("FxMathTest");
			test.execute = true;
			PlayerLoop.Run(2);
		}
		finally
		{
			System.Console.SetOut(old);
		}
		string[] results = output.ToString().Split('\n').Where(l => l.Contains(" Test '")).ToArray();
		Assert.Equal(11, results.Length);
		Assert.All(results, l => Assert.StartsWith("Passed", l));
		Assert.Equal(-FxMath.PI_Half, FxMath.Atan2(-FxMath.One, 0));
	}

	// A traveller moves along a Bezier curve by arc length and hands back what runs past its end; before its start it
	// runs on along the start's direction.
	[Fact]
	public void BezierTravellerAdvancesAlongTheCurve()
	{
		var curve = new Bezier(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30));
		var traveller = new BezierTraveler(curve);
		traveller.Advance(10f);
		Assert.InRange(traveller.position.z, 9.5f, 10.5f);
		Assert.Equal(80f, traveller.Advance(100f), 1);
		Assert.InRange(new BezierTraveler(curve, -3f).position.z, -3.05f, -2.95f);
	}
}
