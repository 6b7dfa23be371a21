using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineJobsTests
{
	// J3: the console keeps every Debug.Log line, opens on a three-finger touch in the corners and runs a function User registered.
	[Fact]
	public void DebugConsoleCollectsLogsAndRunsARegisteredFunction()
	{
		World.Fresh();
		SelsaVan console = World.Make<SelsaVan>("SelsaVan");
		User user = World.Make<User>("User");
		PlayerLoop.Run(2);
		Debug.Log("hello console");
		var logs = (List<SelsaVan.ConsoleLog>)World.Field(console, "m_ConsoleLog");
		Assert.Contains(logs, l => l.m_Text == "hello console");

		Input.SetTouches(new Touch { position = new Vector2(10, 640) }, new Touch { position = new Vector2(710, 640) }, new Touch { position = new Vector2(360, 10) });
		PlayerLoop.Step(1 / 30f);
		GUI.pressed = "User";
		PlayerLoop.Step(1 / 30f);
		int gold = user.CurrentGold;
		GUI.pressed = "Give Gold (10k)";
		PlayerLoop.Step(1 / 30f);
		Assert.Equal(gold + 10000, user.CurrentGold);
	}

	// J56: FxMathTest runs its whole self-test from one Update and every test passes.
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
	}

	// J56: a traveller moves along a Bezier curve by arc length and hands back what runs past its end.
	[Fact]
	public void BezierTravellerAdvancesAlongTheCurve()
	{
		var curve = new Bezier(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 30));
		var traveller = new BezierTraveler(curve);
		traveller.Advance(10f);
		Assert.InRange(traveller.position.z, 9.5f, 10.5f);
		Assert.Equal(80f, traveller.Advance(100f), 1);
	}

	// J6: gold kept by User over ObscuredPrefs is there again after a restart.
	[Fact]
	public void GoldSurvivesARestart()
	{
		string dir = World.Fresh();
		User user = World.Make<User>("User");
		PlayerLoop.Run(2);
		int gold = user.CurrentGold;
		user.AddGold(250);
		PlayerLoop.Run(1);
		World.Restart(dir);
		user = World.Make<User>("User");
		PlayerLoop.Run(1);
		Assert.Equal(gold + 250, user.CurrentGold);
	}
}
