// Stand-in for UnityEngine's Resources and TextAsset (Unity engine, not available outside Unity): text assets come from the Resources folder next to the game, other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// Unity returns null for a path with no asset. Here a GameObject or other non-text type is
		/// never read from disk: it yields a new blank object, cached per type and path.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset != null)
			{
				return asset;
			}
			string file = systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) ? Find(path) : null;
			if (file != null)
			{
				asset = new TextAsset(File.ReadAllText(file));
			}
			else if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				return null;
			}
			else if (systemTypeInstance == typeof(GameObject))
			{
				asset = PlayerLoop.Prefab(new GameObject(Path.GetFileName(path)));
			}
			else
			{
				try { asset = (Object)Activator.CreateInstance(systemTypeInstance, true); }
				catch (MissingMethodException) { asset = (Object)RuntimeHelpers.GetUninitializedObject(systemTypeInstance); }
			}
			asset.name = Path.GetFileName(path);
			s_Loaded[key] = asset;
			return asset;
		}

		static string Find(string path)
		{
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			if (File.Exists(full) || !Directory.Exists(dir))
			{
				return File.Exists(full) ? full : null;
			}
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			return files.Length > 0 ? files[0] : null;
		}
	}
}
