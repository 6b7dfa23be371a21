/// <summary>
/// Scene types numbered 0 to 5; sky is the default value.
/// </summary>
public enum SceneType
{
	sky,
	surf,
	jungle,
	cave,
	ice,
	desert
}
