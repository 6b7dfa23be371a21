/// <summary>
/// Platform identifiers; AMAZON is 0, so default(PlatformEnum) means AMAZON.
/// </summary>
public enum PlatformEnum
{
	AMAZON,
	ANDROID,
	BLACKBERRY,
	IOS,
	PC,
	WEB,
	WIN8,
	WP8
}
