/// <summary>
/// Five enemy event values; none is first and so the default.
/// </summary>
public enum EnemyEvent
{
	none, destroy, destroy_enemy, disable, pickup
}
