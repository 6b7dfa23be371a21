/// <summary>
/// Cart rear choices numbered 0 to 5; Default is the zero value.
/// </summary>
public enum TrolleyRearEnum
{
	Default,
	Calplates,
	Propeller,
	Skull,
	Fish,
	Goldenchain
}
