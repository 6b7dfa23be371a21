/*
 * Receives both conflicting saved-game versions, their metadata and bytes, plus a resolver for
 * choosing between them.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);
}
