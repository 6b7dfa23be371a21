// The host program: starts the game from its "preload" scene and runs typed commands from stdin at a fixed step of 1/30 s.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		HostInput host = new HostInput(Application.persistentDataPath);
		Console.Write(host.Run("boot"));
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null) Console.Write(host.Run(line));
	}
}
