// Where a MiderelGameObject end effect is spawned: on the object itself or at the player.
public enum EndEffectPlacement
{
	self, player
}
