/// <summary>
/// Scene types numbered 0 to 4; sky is the default value.
/// </summary>
public enum SceneType
{
	sky,
	surf,
	jungle,
	cave,
	ice
}
