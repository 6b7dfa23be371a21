/*
 * Serializable section: name, min and max challenge assets, and piece groups.
 */
using System;

[Serializable]
public class Section
{
	public string m_name;
	public Challenge	m_challengeMin;
	public Challenge	m_challengeMax;
	public Pieces[]		m_piecesGroup;
}
