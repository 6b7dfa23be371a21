/*
 * Holds a cue's clip or per-language clips with volume and pitch range; GetLang returns the first
 * language clip whose name starts with the language name, else the direct clip.
 */
using UnityEngine;

[System.Serializable]
public class Sample
{
	public AudioClip 	m_File;
	public string		m_FileName;

	public AudioClip[]	m_FileLang;
	public string[]		m_FileLangNames;
	public float 		m_Volume;
	public float 		m_MinPitch;
	public float 		m_MaxPitch;
	public float 		m_PlaybackChanceWeight;

	public AudioClip GetLang(LanguageEnum lLang)
	{
		if(m_FileLang != null)
		{
			string lLangName = lLang.ToString();
			
			for(int i = 0; i < m_FileLang.Length; i++)
			{
				if(m_FileLang[i].name.StartsWith(lLangName) == true)
				{
					return m_FileLang[i];
				}
			}
		}
		
		// If file was a direct reference
		return m_File;
	}
}
