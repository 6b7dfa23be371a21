/// <summary>
/// Three positions in order: left is 0, middle 1, right 2.
/// </summary>
public enum Side
{
	left,
	middle,
	right
}
