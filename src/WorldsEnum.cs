/// <summary>
/// World identifiers: all is 0 and transition, the last, is 10.
/// </summary>
public enum WorldsEnum
{
	all,
	trainyard,
	great_bridge,
	desert,
	mine,
	summer,
	paris,
	eldorado,
	jungle,
	ice_age,
	transition
}
