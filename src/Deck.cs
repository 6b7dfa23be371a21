/*
 * Serializable deck data: a Deck holds two int values, m_pickA and m_pickB, and an array of
 * DeckObject entries, each with a type, two at values, a track index, a chance, a side and display
 * strings.
 */
using System;


[Serializable]
public class Deck
{
	public int m_pickA;
	public int m_pickB;
	public DeckObject[] m_deckObjects;
}


/// <summary>
/// Holds all the objects that can be spawned in a section
/// </summary>
[Serializable]
public class DeckObject
{
    public DeckObjectType m_type;
        
    public float m_at1;

    public float m_at2;

    public int m_trackIndex;

    public float m_chance;

    public Side m_side;

    public string Animation;

    public string Text;
    public string Requirement;
    public string Action;



    /// <summary>
    /// Requirement and Action are left unset by this constructor. A single-element at array fills
    /// both m_at1 and m_at2, so {3} sets both to 3, and an empty array throws.
    /// </summary>
    public DeckObject(DeckObjectType type, float[] at, int trackIndex, float chance, Side side, string animation, string text)
    {
        m_type= type;

        m_at1 = at[0];
        m_at2 = at.Length > 1 ? at[1] : at[0];

        m_trackIndex = trackIndex;

        m_chance = chance;

        m_side = side;

        Animation = animation;

        Text = text;
    }

    public void Spawn()
    {
    }

}
