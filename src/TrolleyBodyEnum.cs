/// <summary>
/// Cart body choices numbered 0 to 11; Default1 is the zero value.
/// </summary>
public enum TrolleyBodyEnum
{
	Default1,
	Golden,
	Surfboard,
	Metal,
	Flames,
	Grass,
	Carpet,
	Trollrari,
	Rock,
	Ingot,
	Ufo,
	Scylla
}
