/*
 * Serializable piece entry: a Track value, a weight, and decks.
 */
using System;


[Serializable]
public class Piece
{
	public Track	m_name;
	public float	m_weight;
	public Deck		m_tracks;
	public Deck[]	m_decks;
}
