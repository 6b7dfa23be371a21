// Stand-in for UnityEngine's rendering types (Unity engine, not available outside Unity); they keep values and draw nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Stays 1 until set; Unity's camera computes aspect from the screen or target width over
		/// height.
		/// </summary>
		public float aspect { get; set; } = 1f;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public TransparencySortMode transparencySortMode { get; set; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer { }

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public sealed class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public sealed class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// Loads from Resources rather than from the bundle, and the request is done at once; Unity
		/// completes such requests asynchronously.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name, System.Type type) { return new AssetBundleRequest(Resources.Load(name, type)); }
		public void Unload(bool all) { }
	}
	public class AssetBundleRequest : AsyncOperation
	{
		public AssetBundleRequest(Object a) { asset = a; isDone = true; }
		public Object asset { get; private set; }
	}

	public class AssetBundleManifest : Object { }
}
