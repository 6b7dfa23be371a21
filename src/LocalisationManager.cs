using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from Resources/Localisation/<locale> (one KEY=text per line), English when the
/// locale has no file. Unknown keys give "MISSING TEXT".
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	private Dictionary<string, string> m_Texts;

	public string GetLocalisation(LocalisationEnum lKey)
	{
		return GetLocalisation(lKey.ToString());
	}

	public string GetLocalisation(string lKey)
	{
		if (m_Texts == null)
			Load();
		string lText;
		return m_Texts.TryGetValue(lKey, out lText) ? lText : "MISSING TEXT";
	}

	private void Load()
	{
		m_Texts = new Dictionary<string, string>();
		TextAsset lFile = Resources.Load<TextAsset>("Localisation/" + GameController.CurrentLocale);
		if (lFile == null)
			lFile = Resources.Load<TextAsset>("Localisation/" + LanguageEnum.en);
		if (lFile == null)
			return;
		foreach (string lLine in lFile.text.Split('\n'))
		{
			int lSplit = lLine.IndexOf('=');
			if (lSplit > 0)
				m_Texts[lLine.Substring(0, lSplit)] = lLine.Substring(lSplit + 1).TrimEnd('\r');
		}
	}
}
