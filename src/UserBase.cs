/*
 * Wraps the ObscuredPrefs store in typed getters and setters keyed by string. Every change marks
 * the store dirty, and LateUpdate then saves at most once per frame. Getters return whether the
 * key existed and fall back to a fixed default for each type when it did not. Colours are stored
 * as strings, and the increment and decrement helpers combine a get and a set.
 */
using UnityEngine;

public class UserBase<T> : SingletonMonoBehaviour<T> where T : class
{
	private bool m_Save = false;
	
	/// <summary>
	/// Batches writes: any number of SetSetting or ClearSetting calls in one frame lead to a single
	/// Save here.
	/// </summary>
	public virtual void LateUpdate()
	{
		if(m_Save)
		{
			m_Save = false;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
	}
	
	public bool 	GetSetting(string lKey, out int lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(lKey);
			return true;
		}
		lValue = 0;
		return false;
	}
	public bool 	GetSetting(string lKey, out string lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(lKey);
			return true;
		}
		lValue = string.Empty;
		return false;
	}
	public bool 	GetSetting(string lKey, out float lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(lKey);
			return true;
		}
		lValue = 0f;
		return false;
	}
	public bool 	GetSetting(string lKey, out Color lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = StringToColor(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(lKey));
			return true;
		}
		lValue = Color.white;
		return false;
	}
	public bool 	GetSetting(string lKey, out bool lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(lKey);
			return true;
		}
		lValue = false;
		return false;
	}
	public bool 	GetSetting(string lKey, out long lValue)
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			lValue = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong(lKey);
			return true;
		}
		// Unlike the other getters, a missing long key yields -1 rather than 0.
		lValue = -1;
		return false;
	}
	
	public void 	SetSetting(string lKey, string lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(lKey, lValue);
	}
	public void 	SetSetting(string lKey, int lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(lKey, lValue);
	}
	public void 	SetSetting(string lKey, float lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat(lKey, lValue);
	}
	public void 	SetSetting(string lKey, Color lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(lKey, ColorToString(lValue));
	}
	public void 	SetSetting(string lKey, bool lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(lKey, lValue);
	}
	public void 	SetSetting(string lKey, long lValue)
	{
		m_Save = true;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetLong(lKey, lValue);
	}
	
	// increments a setting and returns the new value
	public int 		IncrementSetting(string lKey, int lValue)
	{
		// A missing key counts as 0, so incrementing an absent key by 5 stores 5 and returns 5.
		int lNewValue = 0;
		GetSetting(lKey, out lNewValue);
		lNewValue += lValue;
		SetSetting(lKey, lNewValue);
		return lNewValue;
	}
	
	// decrements a setting and returns the new value
	public int 		DecrementSetting(string lKey, int lValue)
	{
		// A result below zero stores nothing and returns -1. With 3 stored, decrementing by 5
		// gives -2, so 3 stays and -1 is returned, while decrementing by 3 stores 0.
		int lNewValue = 0;
		GetSetting(lKey, out lNewValue);
		lNewValue -= lValue;
		// check for -1
		if(lNewValue >= 0)
		{
			SetSetting(lKey, lNewValue);
			return lNewValue;
		}else
		{
			return -1;
		}
	}
	
	public string 	ColorToString(Color lColor)
	{
		// Get the color in 32-bit precision
		Color32 lNewColor = (Color32)lColor;
		
		// Compose the return value
		string lValue = lNewColor.ToString();
		
		return lValue;
	}
	
	/// <summary>
	/// Expects the "RGBA(r, g, b, a)" text that ColorToString writes, strips the wrapper and
	/// spaces, and parses the first three parts. Alpha is always set to 255, so "RGBA(255, 128, 0,
	/// 64)" reads back as 255, 128, 0 with alpha 255.
	/// </summary>
	public Color 	StringToColor(string lString)
	{
		// Remove unnessecary stuff
		string[] lColorArray = lString.Replace("RGBA(",string.Empty).Replace(")",string.Empty).Replace(" ",string.Empty).Split(',');
		
		// Compose the return value
		Color32 lValue = (Color32)Color.white;
		lValue.r = (byte)(int.Parse(lColorArray[0]));
		lValue.g = (byte)(int.Parse(lColorArray[1]));
		lValue.b = (byte)(int.Parse(lColorArray[2]));
		lValue.a = 255;
		return lValue;
	}
	
	/// <summary>
	/// Returns false and leaves the save flag alone when the key is absent.
	/// </summary>
	public bool 		ClearSetting(string lKey)
	{
		// Make sure the key exists
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey))
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(lKey);
			m_Save = true;
			return true;
		}
		return false;
	}
	
	public bool 	HasSetting(string lKey)
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(lKey);
	}
	
	public void 	ClearAll()
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
	}
}
