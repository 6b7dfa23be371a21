// Stand-in for UnityEngine's enums used by the rendering, audio and animation stand-ins (Unity engine, not available outside Unity).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2 }
	public enum DepthTextureMode { None = 0, Depth = 1 }
	public enum FogMode { Linear = 1 }
	public enum TransparencySortMode { Perspective = 1 }
	public enum TextureFormat { RGB565 = 7 }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum AudioSpeakerMode { Raw, Mono, Stereo }
	public enum EventType { Repaint = 7 }
}
