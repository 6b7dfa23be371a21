/*
 * Serializable group of pieces with an order and min/max counts.
 */
using System;


[Serializable]
public class Pieces
{
	public Order	m_order;
	public int		m_countMin;
	public int		m_countMax;
	public Piece[]	m_pieces;
}
