using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine: no objects, a new save folder, no singletons left from another test.
static class World
{
	public static string Fresh()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Restart(dir);
		return dir;
	}

	// A restart of the game: everything unloaded, singletons gone, unsaved prefs lost.
	public static void Restart(string dir)
	{
		PlayerLoop.Reset();
		foreach (Type t in typeof(User).Assembly.GetTypes())
			for (Type b = t.BaseType; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>) && !b.ContainsGenericParameters)
					b.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(SelsaVan).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Application.persistentDataPath = dir;
	}

	public static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}
}
