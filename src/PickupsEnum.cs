/// <summary>
/// Kinds of pickup; Null is 0, so it is the default value.
/// </summary>
public enum PickupsEnum
{
	Null,
	MiniRocket,
	Helmet,
	Magnet,
	TrollJuice,
	JumpWheels,
	MysteryBox,
	DailyToken1,
	DailyToken2,
	DailyToken3,
	WheelToken,
	WitchToken,
	TutorialHelmet
}
