/// <summary>
/// Cart wheel choices numbered 0 to 4; Default is the zero value.
/// </summary>
public enum TrolleyWheelsEnum
{
	Default,
	Gocart,
	Spiked,
	Flintstone,
	Golden
}
