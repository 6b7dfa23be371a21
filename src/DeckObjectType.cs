/// <summary>
/// Fourteen kinds of deck object, from gold and barriers to tutorial markers.
/// </summary>
public enum DeckObjectType
{
	GoldMedium, GoldLong, Barrier, BarrierHigh, BarrierLow, GoldSack, Puddle, Train, BlockadeMedium, Trolley, Wall, PowerUp,
	Tutorial, TutorialHelmet
}
