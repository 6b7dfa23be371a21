/// <summary>
/// Cart accessory choices; Default is 0, so it is the default value.
/// </summary>
public enum TrolleyAccessoryEnum
{
	Default,
	Ram,
	Pirateflag
}
