// Stand-in for UnityEngine's SystemInfo, DeviceType, Profiler and QualitySettings (Unity engine, not available outside Unity).
using System;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	/// <summary>
	/// Fixed values here rather than values queried from the device. deviceUniqueIdentifier has a
	/// setter, which Unity's lacks.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceModel { get { return "standin"; } }
		public static string deviceName { get { return "standin"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceUniqueIdentifier { get; set; } = "standin-device";
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
		public static string processorType { get { return "standin"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsShadows { get { return true; } }
		public static bool supportsVertexPrograms { get { return true; } }
	}

	public sealed class Profiler
	{
		public static uint GetMonoHeapSize() { return (uint)GC.GetGCMemoryInfo().HeapSizeBytes; }
		public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalAllocatedBytes(); }
		public static uint GetTotalReservedMemory() { return (uint)Environment.WorkingSet; }
	}

	public static class QualitySettings
	{
		static int s_Level = 3;
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { s_Level = Math.Clamp(index, 0, names.Length - 1); }
	}
}
