// Playable characters, named as in the store (User.GetCharacterEnum parses them); all is the sentinel.
public enum CharacterEnum
{
	all, miderel, capitan, viking, ninja, nalu, aloha, hugoline, agent_miderel, snoop, indy_miderel, trollmacher, new_char
}
