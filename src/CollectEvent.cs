/// <summary>
/// Two values name a collect event: none or remove_sprite.
/// </summary>
public enum CollectEvent
{
	none, remove_sprite
}
